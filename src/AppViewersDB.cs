using System.Collections.Generic;
using FixedPointy;
using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// Something in the scene that shows an entity of the world state.
    /// </summary>
    public partial interface IDataViewer : IHasUnityObjectNullCheck
    {
        EntityHandle EntityHandle { get; }
    }

    /// <summary>
    /// The viewers of the world's entities, found by entity and by kind.
    /// </summary>
    public sealed partial class AppViewersDB
    {
        private readonly List<IDataViewer> viewers = new List<IDataViewer>();

        public void RegisterViewer(IDataViewer viewer)
        {
            if (!viewers.Contains(viewer))
            {
                viewers.Add(viewer);
            }
        }

        /// <summary>
        /// The first viewer of the entity that is a T.
        /// </summary>
        public bool TryGetViewer<T>(EntityHandle entityHandle, out T viewer) where T : class, IDataViewer
        {
            foreach (IDataViewer candidate in viewers)
            {
                if (candidate is T match && !match.IsNullOrDestroyed() && match.EntityHandle == entityHandle)
                {
                    viewer = match;
                    return true;
                }
            }
            viewer = null;
            return false;
        }

        /// <summary>
        /// Every viewer that is a T, in the order they were registered; false when there is none.
        /// </summary>
        public bool TryGetViewers<T>(out IList<T> found) where T : class, IDataViewer
        {
            var list = new List<T>();
            foreach (IDataViewer candidate in viewers)
            {
                if (candidate is T match && !match.IsNullOrDestroyed())
                {
                    list.Add(match);
                }
            }
            found = list;
            return list.Count > 0;
        }
    }

    /// <summary>
    /// A viewer whose visuals the effects system drives through fx states.
    /// </summary>
    public partial interface IDataViewerFxStateController : IDataViewer
    {
        string DebugName { get; }
        Transform RootTransform { get; }
        bool IsVfxInitialized { get; }
        bool IsSpawned { get; }
        bool CanSpawn { get; }
        bool IsOutroStateActive { get; }

        void VfxSystemInitController(VisualEffectsSystem.State.IFxRequest fxRequest);
        void VfxSystemUpdateController(VisualEffectsSystem.Components comps, float deltaTime);
        bool TryGetFxConstraintLocation(FxConstraintLocationOption location, out Transform locationTransform);
        bool HasFxState(FxState state);
        void ActivateFxState(FxState state, PredictionId predictionId, FxStateOption options);
        void DeactivateFxState(FxState state);
        bool IsFxStateActive(FxState state);
        bool IsFxStatePlaying(FxState state);
        void RegisterMotionFxInstance(FxHandle handle);
        void NotifyEcsEvent(Event ev, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary);
    }

    public partial interface IDataViewerUnitPlayer : IDataViewer
    {
        bool CutsceneMode { get; set; }
    }

    /// <summary>
    /// Shows a remote player's unit from the world state; it is a player's unit, with its cutscene mode.
    /// </summary>
    public partial interface IDataViewerUnitRemotePlayer : IDataViewerUnitPlayer
    {
    }

    public partial interface IDataViewerEntityEquipment : IDataViewer
    {
        bool IsEquipmentVisible(EquipmentType equipmentType);
        void SetEquipmentVisible(EquipmentType equipmentType, bool isVisible);
    }

    public partial interface IDataViewerEntityTransform : IDataViewer
    {
        FixVec3 GetEntityWorldPosition();
    }

    public partial interface IDataViewerCombatNotification : IDataViewer
    {
        void TriggerRawNotification(EntityHandle entityHandle, FixVec3 worldPosition, string text);
    }
}
