using Cinemachine;
using FixedPointy;
using UnityEngine;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    /// <summary>
    /// A part of an effect that its controller spawns, updates and despawns with it.
    /// </summary>
    public interface IFxElement
    {
    }

    /// <summary>
    /// A text shown by an effect, such as a subtitle line.
    /// </summary>
    [AddComponentMenu("FxElement Text")]
    public class FxElementText : FxElement
    {
        public string text { get; set; } = string.Empty;
        public Color color { get; set; } = Color.white;
        public float fontSize { get; set; } = 14f;
    }

    /// <summary>
    /// An effect part drawn by one mesh renderer.
    /// </summary>
    [AddComponentMenu("FxElement Scalable")]
    public class FxElementScalable : FxElement
    {
        [SerializeField] private MeshRenderer elementMeshRenderer;

        public MeshRenderer ElementMeshRenderer => elementMeshRenderer;
    }

    /// <summary>
    /// The area ahead of a moving unit that shows how far it still reaches.
    /// </summary>
    [AddComponentMenu("FxElement Movement Remaining Ring")]
    public class FxElementMovementRemainingRing : FxElementScalable
    {
        private static readonly int centerMaskId = Shader.PropertyToID("_CenterMask");
        private RendererMaterial rendererMaterial;

        public float RemainingDistance { get; private set; }
        public bool IsShowingAltDisplay { get; private set; }

        /// <summary>
        /// Placed at the end position, it shows the distance left of the radius.
        /// </summary>
        public void UpdateMovementRemainingRing(float distance, float radius, Vector3 endPosition, bool showAltDisplay)
        {
            RemainingDistance = Mathf.Max(radius - distance, 0f);
            IsShowingAltDisplay = showAltDisplay;
            SetFxPosition(endPosition);
        }

        public void UpdateCombatCenter(FixVec2 combatCenter)
        {
            RendererMaterial.GetOrCreateCanBeNull(ref rendererMaterial, ElementMeshRenderer, true, true)?.Material.SetVector(centerMaskId, combatCenter.FixVec2ToVector3());
        }
    }

    /// <summary>
    /// The faint ring around a unit showing the farthest it can move this turn.
    /// </summary>
    [AddComponentMenu("Movement Ring Indicator")]
    public class MovementRingIndicator : FxElementScalable
    {
        private static readonly int centerMaskId = Shader.PropertyToID("_CenterMask");
        private RendererMaterial rendererMaterial;

        /// <summary>
        /// The ring's diameter is twice the radius.
        /// </summary>
        public void UpdateRadius(float radius)
        {
            transform.localScale = new Vector3(radius * 2f, 1f, radius * 2f);
        }

        public void UpdateVisuals(FixVec2 combatCenter)
        {
            RendererMaterial.GetOrCreateCanBeNull(ref rendererMaterial, ElementMeshRenderer, true, true)?.Material.SetVector(centerMaskId, combatCenter.FixVec2ToVector3());
        }
    }

    /// <summary>
    /// Adds to an ability cast's effect; one may replace the cast's projectile with its own.
    /// </summary>
    public abstract class FxExtensionAbilityCast : MonoBehaviour
    {
        public virtual bool HasCustomProjectileVisuals => false;
        public virtual bool IsPlaying => false;

        public virtual void OnParamBindingComplete(VisualEffectsSystem.Components comps)
        {
        }

        public virtual void BindAbilityTargetParams(Vector3 abilityOriginPosition, Vector3 abilityTargetPosition, TargetInfo.IReadonly targetInfo, VisualEffectsSystem.AbilityPlayedInfo abilityPlayedInfo)
        {
        }

        public virtual void UnbindAbilityTargetingParams()
        {
        }

        public virtual void OnAbilityCastPlay()
        {
        }

        public virtual void OnAnimImpactMarker()
        {
        }

        public virtual void OnTimelineFireMarker()
        {
        }

        public virtual bool TryGetScheduledWaitDurationOnPlayed(float animImpactTime, out float totalWaitDuration)
        {
            totalWaitDuration = 0f;
            return false;
        }

        public virtual bool TryGetScheduledWaitDurationOnAnimImpactMarker(out float totalWaitDuration)
        {
            totalWaitDuration = 0f;
            return false;
        }
    }

    /// <summary>
    /// The colours of a cosmetic, which effects on its unit take on.
    /// </summary>
    public class FxExtensionCosmeticKwill : MonoBehaviour
    {
        [SerializeField] private Color primaryColor = Color.white;
        [SerializeField] private Color secondaryColor = Color.white;
        [SerializeField] private Color tertiaryColor = Color.white;

        public Color PrimaryColor => primaryColor;
        public Color SecondaryColor => secondaryColor;
        public Color TertiaryColor => tertiaryColor;
    }
}
