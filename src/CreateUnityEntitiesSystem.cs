/*
 * Update drives everything, and its order matters. In the World state it first creates controllers
 * for new units and interactables, then removes those whose entity is gone. Only then does it walk
 * the remaining unit controllers, so a controller removed this frame gets no update. The nested
 * State keeps the controllers in dictionaries keyed by entity handle, along with a set of system
 * ids per entity. A system holds an entity's controller through
 * RequestEntityControllerRemovalDelay, and removal waits until every holder has released it.
 * Prefabs load synchronously, so a new entity's visuals exist before the frame goes on.
 */
using System.Collections.Generic;
using System.Linq;
using LansaLix.Ares;
using LansaLix.EcsEventSystem;
using LansaLix.SharedDataLoader;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix
{
    /// <summary>
    /// The scene objects made for the world's entities, by entity, and the systems that hold an
    /// entity's object in the scene after the entity is gone (to play its outro). In the world,
    /// each unit of the client's world state gets its controller (the local player's, a remote
    /// player's or an AI unit's) with the unit's prefab under it for its visuals, registered with
    /// the viewers, and each interactable its prefab with its controller; an entity gone from the
    /// world state loses its controller once no system holds it. Each frame the remote players get the frames the client received and the AI units
    /// still in the world stand where the frames put them and show their intents.
    /// </summary>
    public sealed partial class CreateUnityEntitiesSystem : EcsSystem<CreateUnityEntitiesSystem.Components>
    {
        public sealed class Components : EcsComponents
        {
            public State entities;
            public AppViewersDB viewersDb;
            public WorldClient worldClient;
            public NetworkSystem.State.IReadonly networkRo;
            public VisualEffectsSystem.State vfxState;
            public AssetLibrary assetLibrary;

            /// <summary>
            /// Stores the parts of the application state that Update and the helpers use; networkRo
            /// is used only to read the local player's handle.
            /// </summary>
            public override void Init(ClientApplicationState appState, GameState gameState)
            {
                entities = appState.Entities;
                viewersDb = appState.ViewersDb;
                worldClient = appState.WorldClient;
                networkRo = appState.Network;
                vfxState = appState.VisualEffects;
                assetLibrary = appState.AssetLibrary;
            }
        }

        public override void Update(Components comps, GameState gameState)
        {
            // Outside World nothing is created, removed or updated; controllers made earlier stay
            // as they are until the game is back in World.
            if (gameState != GameState.World)
            {
                return;
            }
            WorldState.IReadonly worldStateRo = comps.worldClient.GetWorldStateRo();
            UnitCombatDB.IReadonly unitCombatDbRo = worldStateRo.GetUnitCombatDBRo();
            foreach (EntityHandle unit in unitCombatDbRo.GetUnits())
            {
                // A unit gets its controller the first frame it appears in the combat DB; the key
                // check keeps an existing one from being made again.
                if (!comps.entities.WorldUnitControllers.ContainsKey(unit))
                {
                    CreateUnitController(comps, worldStateRo, unit);
                }
            }
            // Removal runs after creation, using the combat DB's membership test. A controller
            // kept by a delay stays in the dictionary and is still visited by the loop below.
            RemoveControllersGone(comps.entities, comps.entities.WorldUnitControllers, unitCombatDbRo.GetHasEntity);
            IEnumerable<EntityHandle> interactables = worldStateRo.GetInteractableDBRo().GetInteractables();
            foreach (EntityHandle interactable in interactables)
            {
                if (!comps.entities.WorldInteractableControllers.ContainsKey(interactable))
                {
                    CreateInteractableController(comps, worldStateRo, interactable);
                }
            }
            // Contains here is LINQ's linear search over the interactables sequence, run once for
            // each controller key.
            RemoveControllersGone(comps.entities, comps.entities.WorldInteractableControllers, interactables.Contains);

            WorldBoardDB.IReadonly worldBoardDbRo = worldStateRo.GetWorldBoardDBRo();
            // The newest server world-state frame the client has acknowledged; remote players are
            // brought up to it.
            int frame = comps.worldClient.GetMostRecentServerWorldStateFrameAckByClient();
            foreach (WorldUnitController unitController in comps.entities.WorldUnitControllers.Values)
            {
                EntityHandle unit = unitController.EntityHandle;
                if (unitController is WorldRemotePlayerUnitController remotePlayer)
                {
                    // Adds one movement frame for each frame after the last one set, up to frame.
                    // For example, last set 10 and frame 13 adds 11, 12 and 13. All of them carry
                    // the board's current position, rotation and moving flag, since only the
                    // latest state is read here. When frame is not above the last set, nothing is
                    // added but the set frame is still written as frame.
                    for (int received = remotePlayer.GetSimFrameSet() + 1; received <= frame; received++)
                    {
                        remotePlayer.AddMovementFrame(received, worldBoardDbRo.GetEntityPosition(unit), worldBoardDbRo.GetEntityRotation(unit), worldBoardDbRo.GetEntityIsMoving(unit));
                    }
                    remotePlayer.SetSimFrameSet(frame);
                }
                else if (unitController is WorldAIUnitController aiUnit)
                {
                    // An AI unit kept only by a removal delay is no longer in the combat DB. It
                    // keeps its last position but still updates its intent effects.
                    if (unitCombatDbRo.GetHasEntity(unit))
                    {
                        aiUnit.SetEntityWorldPosition(worldBoardDbRo.GetEntityPosition(unit));
                    }
                    aiUnit.UpdateIntentTargetingFx(comps.vfxState, worldStateRo, comps.assetLibrary);
                }
            }
        }

        /// <summary>
        /// The unit's prefab is its unit data's; a unit made from none is a player's, whose unit
        /// data is the global one.
        /// </summary>
        private static void CreateUnitController(Components comps, WorldState.IReadonly worldStateRo, EntityHandle unit)
        {
            var gameObject = new GameObject($"Unit {unit}");
            WorldUnitController unitController;
            // The controller type is chosen in this order: the network's local handle means the
            // local player; failing that, a non-empty player id means a remote player; anything
            // else is AI.
            if (unit == comps.networkRo.LocalEntityHandleInWorld)
            {
                unitController = gameObject.AddComponent<WorldLocalPlayerUnitController>();
            }
            else if (!string.IsNullOrEmpty(worldStateRo.GetUnitCombatDBRo().GetPlayerId(unit)))
            {
                var remotePlayer = gameObject.AddComponent<WorldRemotePlayerUnitController>();
                remotePlayer.InitDataViewerUnitRemotePlayer(comps.assetLibrary.GetOrLoadGlobalGameData(), comps.worldClient);
                unitController = remotePlayer;
            }
            else
            {
                unitController = gameObject.AddComponent<WorldAIUnitController>();
            }
            unitController.EntityHandle = unit;
            // Unit data comes from the entity's guid in the scriptable-object DB, then from the
            // asset library. If either lookup fails, the global player unit data is used, whatever
            // controller type was chosen above.
            UnitData unitData = worldStateRo.GetScriptableObjectDBRo().TryGetGuid(unit, out string unitDataGuid, false) && comps.assetLibrary.TryGetData(unitDataGuid, out UnitData found)
                ? found
                : comps.assetLibrary.GetOrLoadGlobalGameData().GetPlayerUnitData();
            // WaitForCompletion blocks until the load ends, so the prefab is placed this frame;
            // with no unit data there is no prefab and the unit has no visuals.
            GameObject prefab = unitData != null ? Addressables.LoadAssetAsync<GameObject>(unitData.AssetAddress).WaitForCompletion() : null;
            if (prefab != null)
            {
                // Made a child of the controller's object, so moving the controller moves the
                // visuals with it.
                Object.Instantiate(prefab, gameObject.transform);
            }
            // Placed at its board position at creation; later placement depends on the controller
            // type (AI units in Update).
            unitController.SetEntityWorldPosition(worldStateRo.GetWorldBoardDBRo().GetEntityPosition(unit));
            comps.viewersDb.RegisterViewer(unitController);
            WorldUnitFxStateController visuals = unitController.UnitFxStateController;
            // When the controller has an fx state component, that component gets the same handle
            // and is registered as a viewer as well.
            if (visuals != null)
            {
                visuals.EntityHandle = unit;
                comps.viewersDb.RegisterViewer(visuals);
            }
            // Recorded after setup; from the next frame the key check in Update skips this unit.
            comps.entities.WorldUnitControllers[unit] = unitController;
        }

        /// <summary>
        /// An interactable's prefab, its interactable data's, holds its controller.
        /// </summary>
        private static void CreateInteractableController(Components comps, WorldState.IReadonly worldStateRo, EntityHandle interactable)
        {
            // If the data lookup fails there is no prefab, and an empty object is made instead so
            // the entity still gets a controller.
            GameObject prefab = comps.assetLibrary.TryGetData(worldStateRo.GetInteractableDBRo().GetInteractableDataGuid(interactable), out InteractableData interactableData)
                ? Addressables.LoadAssetAsync<GameObject>(interactableData.AssetAddress).WaitForCompletion()
                : null;
            GameObject gameObject = prefab != null ? Object.Instantiate(prefab) : new GameObject(string.Empty);
            gameObject.name = $"Interactable {interactable}";
            // A controller already on the prefab is reused; otherwise one is added.
            WorldInteractableController interactableController = gameObject.GetComponent<WorldInteractableController>() ?? gameObject.AddComponent<WorldInteractableController>();
            interactableController.EntityHandle = interactable;
            interactableController.transform.position = worldStateRo.GetWorldBoardDBRo().GetEntityPosition(interactable).FixVec2ToVector3();
            WorldInteractableFxStateController visuals = interactableController.InteractableFxStateController;
            if (visuals != null)
            {
                visuals.EntityHandle = interactable;
                comps.viewersDb.RegisterViewer(visuals);
            }
            comps.entities.WorldInteractableControllers[interactable] = interactableController;
        }

        /// <summary>
        /// The controllers of entities gone from the world go, unless a system holds them.
        /// </summary>
        private static void RemoveControllersGone<T>(State entities, Dictionary<EntityHandle, T> controllers, System.Func<EntityHandle, bool> isInWorld) where T : MonoBehaviour
        {
            // The keys are copied to an array because entries are removed inside the loop, and
            // changing a dictionary while enumerating its keys throws.
            foreach (EntityHandle entity in controllers.Keys.ToArray())
            {
                if (!isInWorld(entity) && !entities.IsEntityControllerRemovalDelayed(entity))
                {
                    (controllers[entity] as WorldUnitController)?.DeinitializeController();
                    // Unity destroys the object at the end of the frame, but the dictionary entry
                    // goes now.
                    Object.Destroy(controllers[entity].gameObject);
                    controllers.Remove(entity);
                }
            }
        }

        public sealed partial class State : State.IReadonly, State.IControllerRemovalRequest
        {
            /// <summary>
            /// Maps each entity to the systems holding its controller; the entity is held while its
            /// set is non-empty. A set is created on the first request and kept after it empties.
            /// </summary>
            private readonly Dictionary<EntityHandle, HashSet<SystemId>> removalDelays = new Dictionary<EntityHandle, HashSet<SystemId>>();

            public Dictionary<EntityHandle, WorldUnitController> WorldUnitControllers { get; } = new Dictionary<EntityHandle, WorldUnitController>();
            public Dictionary<EntityHandle, WorldInteractableController> WorldInteractableControllers { get; } = new Dictionary<EntityHandle, WorldInteractableController>();
            /// <summary>
            /// Update neither fills nor prunes these three dictionaries; they are reached through
            /// the getters below.
            /// </summary>
            public Dictionary<EntityHandle, WorldPickupController> WorldPickupControllers { get; } = new Dictionary<EntityHandle, WorldPickupController>();
            public Dictionary<EntityHandle, WorldLootController> WorldLootControllers { get; } = new Dictionary<EntityHandle, WorldLootController>();
            public Dictionary<EntityHandle, WorldTotemController> WorldTotemControllers { get; } = new Dictionary<EntityHandle, WorldTotemController>();

            /// <summary>
            /// The getters return null, not an exception, for an entity with no controller.
            /// </summary>
            public WorldUnitController GetWorldUnitController(EntityHandle handle) => Get(WorldUnitControllers, handle);
            public WorldInteractableController GetWorldInteractableController(EntityHandle handle) => Get(WorldInteractableControllers, handle);
            public WorldPickupController GetWorldPickupController(EntityHandle handle) => Get(WorldPickupControllers, handle);
            public WorldLootController GetWorldLootController(EntityHandle handle) => Get(WorldLootControllers, handle);
            public WorldTotemController GetWorldTotemController(EntityHandle handle) => Get(WorldTotemControllers, handle);

            /// <summary>
            /// A system holds an entity's controller with isDelayed true and releases it with
            /// false. A repeated hold or a release of an absent id changes nothing, since the set
            /// ignores both. Releasing an entity never held still creates its empty set.
            /// </summary>
            public void RequestEntityControllerRemovalDelay(SystemId systemId, EntityHandle handle, bool isDelayed)
            {
                if (!removalDelays.TryGetValue(handle, out HashSet<SystemId> systems))
                {
                    removalDelays[handle] = systems = new HashSet<SystemId>();
                }
                if (isDelayed)
                {
                    systems.Add(systemId);
                }
                else
                {
                    systems.Remove(systemId);
                }
            }

            public bool IsEntityControllerRemovalDelayedBySystem(SystemId systemId, EntityHandle handle)
            {
                return removalDelays.TryGetValue(handle, out HashSet<SystemId> systems) && systems.Contains(systemId);
            }

            internal bool IsEntityControllerRemovalDelayed(EntityHandle handle)
            {
                // True while at least one system holds the entity. For example, with holds from
                // systems A and B, both must release before RemoveControllersGone can delete the
                // controller.
                return removalDelays.TryGetValue(handle, out HashSet<SystemId> systems) && systems.Count > 0;
            }

            private static T Get<T>(Dictionary<EntityHandle, T> controllers, EntityHandle handle) where T : class
            {
                return controllers.TryGetValue(handle, out T controller) ? controller : null;
            }

            public partial interface IReadonly
            {
                /// <summary>
                /// Read access is limited to looking up a unit controller by handle.
                /// </summary>
                WorldUnitController GetWorldUnitController(EntityHandle handle);
            }

            public partial interface IControllerRemovalRequest
            {
                void RequestEntityControllerRemovalDelay(SystemId systemId, EntityHandle handle, bool isDelayed);
                bool IsEntityControllerRemovalDelayedBySystem(SystemId systemId, EntityHandle handle);
            }
        }
    }
}
