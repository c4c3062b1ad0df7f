/*
 * Movement pip effect that passes camera binding and init/deinit on to an embedded scalable
 * element. It places itself at a radius along a direction from a start point and faces that
 * direction, and it feeds a combat-center vector to its mesh material. The material wrapper is
 * fetched lazily through a property on first use and destroyed at deinit, after the embedded
 * element is deinitialised.
 */
using Cinemachine;
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares
{
    [AddComponentMenu("FxElement Movement Pip")]
    public class FxElementMovementPip : FxElement
    {
        public override void BindCamera(CinemachineVirtualCamera setCamera, CinemachineBrain worldCameraBrain = null)
        {
            if (visualElement != null)
            {
                visualElement.BindCamera(setCamera, worldCameraBrain);
            }
            
            base.BindCamera(setCamera, worldCameraBrain);
        }

        public override void UnbindCamera()
        {
            if (visualElement != null)
            {
                visualElement.UnbindCamera();
            }

            base.UnbindCamera();
        }

        public override void VfxSystemInitController(FxController parent = null)
        {
            if (visualElement != null)
            {
                // The embedded element is initialised with this element's parent before the base
                // records it.
                visualElement.VfxSystemInitController(parent);
            }
            
            base.VfxSystemInitController(parent);
        }

        public override void VfxSystemDeinitController()
        {
            if (visualElement != null)
            {
                visualElement.VfxSystemDeinitController();    
            }
            
            VisualElementRendererMaterial?.Destroy();
            
            base.VfxSystemDeinitController();
        }

        /// <summary>
        /// Property ID resolved once for all pips rather than on every update.
        /// </summary>
        private static readonly int centerMaskId = Shader.PropertyToID("_CenterMask");
        FixVec2 combatCenter = FixVec2.Zero;

        public void UpdateCombatCenter(FixVec2 setCombatCenter)
        {
            // The cached center skips repeated material writes; a value is sent only when it
            // differs from the last one.
            if (visualElement.ElementMeshRenderer != null && combatCenter != setCombatCenter)
            {
                combatCenter = setCombatCenter;
                VisualElementRendererMaterial.Material.SetVector(centerMaskId, setCombatCenter.FixVec2ToVector3());
        
            }
        }

        public void UpdatePipPositionAndRotation(Vector3 offsetRoot, float radius, Vector3 worldStartPosVec3, Vector3 direction)
        {
            // Example: offset (0,1,0), start (5,0,0), radius 2 and direction (0,0,1) give (5,1,2),
            // with the pip facing +z.
            Vector3 spawnPos = offsetRoot + worldStartPosVec3 + (radius * direction);
            SetFxPosition(spawnPos);
            
            var lookRotation = Quaternion.LookRotation(direction, Vector3.up);
            SetFxRotation(lookRotation);
        }
        
        private RendererMaterial visualElementRendererMaterial;
        private RendererMaterial VisualElementRendererMaterial {
            get
            {
                // Passes the backing field by ref so the helper can fill it and reuse it on later
                // reads.
                return RendererMaterial.GetOrCreateCanBeNull(ref visualElementRendererMaterial, visualElement.ElementMeshRenderer, true, true);
            }
        }
        [SerializeField, AssertNotNull] private FxElementScalable visualElement;

    }
}
