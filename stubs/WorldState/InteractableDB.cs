// Stand-in for the simulation's InteractableDB (not rebuilt here): the interactables world
// generation places, with their data guid, and the interaction state each holds per player.
using System.Collections.Generic;

namespace LansaLix.Ares
{
    public sealed partial class InteractableDB : InteractableDB.IReadonly
    {
        private readonly Dictionary<EntityHandle, string> interactableDataGuids = new Dictionary<EntityHandle, string>();
        private readonly Dictionary<(EntityHandle, EntityHandle), InteractionStateHandle> perPlayerStates = new Dictionary<(EntityHandle, EntityHandle), InteractionStateHandle>();

        public void AddInteractable(EntityHandle interactable, string interactableDataGuid) => interactableDataGuids[interactable] = interactableDataGuid;

        public void RemoveInteractable(EntityHandle interactable) => interactableDataGuids.Remove(interactable);

        public IEnumerable<EntityHandle> GetInteractables() => interactableDataGuids.Keys;
        public string GetInteractableDataGuid(EntityHandle interactable) => interactableDataGuids.TryGetValue(interactable, out string guid) ? guid : string.Empty;

        public void SetPerPlayerUnitInteractionStateHandle(EntityHandle interactable, EntityHandle playerUnit, InteractionStateHandle stateHandle) =>
            perPlayerStates[(interactable, playerUnit)] = stateHandle;

        public partial interface IReadonly
        {
            IEnumerable<EntityHandle> GetInteractables();
            string GetInteractableDataGuid(EntityHandle interactable);
        }
    }
}
