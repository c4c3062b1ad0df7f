using System.Collections.Generic;
using LansaLix.EcsEventSystem;

namespace LansaLix
{
    /// <summary>
    /// The scene objects made for the world's entities, by entity, and the systems that hold an
    /// entity's object in the scene after the entity is gone (to play its outro).
    /// </summary>
    public static partial class CreateUnityEntitiesSystem
    {
        public sealed partial class State : State.IReadonly, State.IControllerRemovalRequest
        {
            private readonly Dictionary<EntityHandle, HashSet<SystemId>> removalDelays = new Dictionary<EntityHandle, HashSet<SystemId>>();

            public Dictionary<EntityHandle, WorldUnitController> WorldUnitControllers { get; } = new Dictionary<EntityHandle, WorldUnitController>();
            public Dictionary<EntityHandle, WorldInteractableController> WorldInteractableControllers { get; } = new Dictionary<EntityHandle, WorldInteractableController>();
            public Dictionary<EntityHandle, WorldPickupController> WorldPickupControllers { get; } = new Dictionary<EntityHandle, WorldPickupController>();
            public Dictionary<EntityHandle, WorldLootController> WorldLootControllers { get; } = new Dictionary<EntityHandle, WorldLootController>();
            public Dictionary<EntityHandle, WorldTotemController> WorldTotemControllers { get; } = new Dictionary<EntityHandle, WorldTotemController>();

            public WorldUnitController GetWorldUnitController(EntityHandle handle) => Get(WorldUnitControllers, handle);
            public WorldInteractableController GetWorldInteractableController(EntityHandle handle) => Get(WorldInteractableControllers, handle);
            public WorldPickupController GetWorldPickupController(EntityHandle handle) => Get(WorldPickupControllers, handle);
            public WorldLootController GetWorldLootController(EntityHandle handle) => Get(WorldLootControllers, handle);
            public WorldTotemController GetWorldTotemController(EntityHandle handle) => Get(WorldTotemControllers, handle);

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

            private static T Get<T>(Dictionary<EntityHandle, T> controllers, EntityHandle handle) where T : class
            {
                return controllers.TryGetValue(handle, out T controller) ? controller : null;
            }

            public partial interface IReadonly
            {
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
