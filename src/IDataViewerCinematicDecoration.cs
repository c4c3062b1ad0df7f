/*
 * Declares what the client can ask of a scene decoration that plays cinematics. It covers the
 * decoration's type and how it handles players, and whether it is playing or done. It answers
 * which cinematics it has for an FX state, a unit, a minion, a unit type or an NPC dialogue asset.
 * Its calls start the level-start cinematic, stop a cinematic, or deactivate an NPC one.
 */
using Cinemachine;
using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix
{
    /// <summary>
    /// A scene decoration that plays cinematics: for villains, the level start, the local player
    /// and NPC dialogue.
    /// </summary>
    public partial interface IDataViewerCinematicDecoration : IDataViewer
    {
        FxCinematicType CinematicType { get; }
        FxCinematicPlayerManagement PlayerManagement { get; }
        bool IsPlaying { get; }
        bool IsDonePlaying { get; }

        bool HasCinematic(FxState type);
        bool HasCinematicForUnit(WorldUnitController unitController, FxState type);
        bool HasCinematicForMinionUnit(WorldUnitController unitController, FxState type);
        bool HasCinematicForUnitType(UnitData unitData, FxState type);
        bool HasCinematicForNpcDialogue(string inkAssetGuid);
        bool TryGetPlayerMarkerTransform(int index, out Transform marker);

        void PlayCinematicForLevelStart(CinemachineBrain worldCameraBrain, EntityHandle localPlayerHandle, WorldEngine.IReadonly worldEngineRo, WorldState.IReadonly worldStateRo, AssetLibrary assetLibrary);

        /// <summary>
        /// StopCinematic and DeactivateNpcCinematic take the same world, event, viewer, board,
        /// audio and effects access.
        /// </summary>
        void StopCinematic(WorldClient worldClient, EventSystemState events, AppViewersDB viewersDb, WorldBoardDB.IReadonly worldBoardDbRo,
            AudioSystem.State.IAudioRequest audioRequest, VisualEffectsSystem.State.IFxRequest vfxRequest);

        void DeactivateNpcCinematic(WorldClient worldClient, EventSystemState events, AppViewersDB viewersDb, WorldBoardDB.IReadonly worldBoardDbRo,
            AudioSystem.State.IAudioRequest audioRequest, VisualEffectsSystem.State.IFxRequest vfxRequest);
    }
}
