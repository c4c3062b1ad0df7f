using System;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// The fx states an effect turns on, and which are on.
    /// </summary>
    public interface IFxStateChangeList
    {
        bool IsFxStateActive(FxState state);
    }

    /// <summary>
    /// Fx states turned on by the animation clips that start on the bound unit.
    /// </summary>
    [Serializable]
    public class FxStateChangeListAnimIDs : IFxStateChangeList
    {
        [Serializable]
        public sealed class Entry
        {
            public AnimationClip clip;
            public FxState state;
        }

        [SerializeField] private List<Entry> entries = new List<Entry>();
        private readonly HashSet<FxState> activeStates = new HashSet<FxState>();

        public bool HasFxState(AnimationClip animClip) => entries.Exists(entry => entry.clip == animClip);

        public bool IsFxStateActive(FxState state) => activeStates.Contains(state);

        public bool IsFxStateActive(AnimationClip animClip)
        {
            Entry entry = entries.Find(candidate => candidate.clip == animClip);
            return entry != null && activeStates.Contains(entry.state);
        }

        /// <summary>
        /// ExclusiveActivation turns the other states off.
        /// </summary>
        public void ActivateFxState(AnimationClip animClip, PredictionId predictionId, FxStateOption options)
        {
            Entry entry = entries.Find(candidate => candidate.clip == animClip);
            if (entry == null)
            {
                return;
            }
            if ((options & FxStateOption.ExclusiveActivation) != 0)
            {
                activeStates.Clear();
            }
            activeStates.Add(entry.state);
        }

        public void DeactivateAllFxStates() => activeStates.Clear();
    }

    /// <summary>
    /// An effect bound to an entity's visuals for as long as it is spawned, following its states
    /// and the animations it plays.
    /// </summary>
    [AddComponentMenu("")]
    public class FxStateController : FxController
    {
        public virtual IFxStateChangeList FxStateChangeList => null;

        protected void UpdateFxStateControllerInternal(VisualEffectsSystem.Components comps, float deltaTime)
        {
            VfxSystemUpdateControllerInternal(comps, deltaTime);
        }

        public virtual void OnAnimationServiceInitialized()
        {
        }

        public virtual void OnAnimationServiceDeinitialized()
        {
        }

        public virtual void OnAnimationServiceClipStarted(AnimationClip clip)
        {
        }

        public virtual void OnAnimationServiceClipFinished(string stateName, AnimationClip clip)
        {
        }

        public virtual void OnAnimationServiceAnimatorStateStarted(int stateShortNameHash, int stateFullPathHash, AnimationClip clip, bool looped)
        {
        }
    }

    /// <summary>
    /// A cosmetic's effect on a unit; a cosmetic may name an effect of its own that it spawns,
    /// whose pool is loaded with it.
    /// </summary>
    [AddComponentMenu("")]
    public class FxStateCosmetic : FxStateController
    {
        [SerializeField] private string assetAddressOptionalSpawnableFx = string.Empty;
        [SerializeField] private int spawnablePoolStartSize = 1;
        [SerializeField] private int spawnablePoolGrowSize = 1;

        public SharedSOs.CosmeticData CosmeticData { get; set; }
        public string CosmeticDataGuid => CosmeticData != null ? CosmeticData.Guid : string.Empty;
        public string AssetAddressOptionalSpawnableFx => assetAddressOptionalSpawnableFx;
        public int SpawnablePoolStartSize => spawnablePoolStartSize;
        public int SpawnablePoolGrowSize => spawnablePoolGrowSize;
    }

    /// <summary>
    /// A status effect's effect on a unit, as strong as the stacks the unit holds.
    /// </summary>
    [AddComponentMenu("")]
    public class FxStatusEffect : FxController
    {
        public StatusEffectData StatusEffectData { get; set; }
        public int Stacks { get; private set; }

        public bool Matches(StatusEffectData statusEffectData) => StatusEffectData != null && statusEffectData != null && StatusEffectData.Guid == statusEffectData.Guid;

        public void OnStatusEffectStacksAdded(int addedStacks)
        {
            Stacks += addedStacks;
        }

        public void OnStatusEffectStacksRemoved(int newStacksValue)
        {
            Stacks = newStacksValue;
        }

        /// <summary>
        /// With no stacks left the effect ends, leaving what it emitted to finish.
        /// </summary>
        public void OnRefreshStatusEffectVisuals()
        {
            if (Stacks <= 0)
            {
                Kill();
            }
        }
    }
}
