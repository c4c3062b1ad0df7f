/*
 * Integer graph node that counts the accessory equipment a player entity has equipped whose item
 * rarity lies between an inclusive minimum and maximum. It walks the player's inventory states in
 * the read-only world state and keeps only active equipment locations that map to accessory
 * paperdoll slots. Each kept slot is resolved to its equipment state and then to its EquipmentData
 * in the asset library. Any slot whose lookup fails is skipped instead of aborting the count.
 */
using UnityEngine;
using XNode;

namespace LansaLix.Ares.SharedSOs.UnitNodes
{
    [Node.CreateNodeMenu("UnitNodes", "Get Num Vestiges Node", tint = "#A000A0", about = "Returns the number of vestiges in the specified rarity range equipped by the player")]
    public sealed class GetNumVestigesNode : ActionNodeBase, IActionNodeInteger
    {
        public override string GetDescription()
        {
            return "Returns the number of vestiges equipped, within the given rarity";
        }
        
        [SerializeField, Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Override), UseInPersistence(typeof(PortEntityHandle))]
        private PortEntityHandle playerHandle = new();

        [SerializeField, Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Override)]
        private PortRarityType minRarityInclusive = new ();
		
        [SerializeField, Node.Input(Node.ShowBackingValue.Unconnected, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Override)]
        private PortRarityType maxRarityInclusive = new ();
		
        [SerializeField, Node.Output(Node.ShowBackingValue.Never, Node.ConnectionType.Multiple, Node.TypeConstraint.Strict, connectionType = Node.ConnectionType.Multiple)]
        private PortInteger output = new();

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "output") { return 0; }

            // All three inputs are read before the handle check. The rarity bounds are compared as
            // enum values later in the loop.
            var playerHandle = GetPortEntityHandle("playerHandle", methodParams);
            var minRarity = GetPortRarityType("minRarityInclusive", methodParams);
            var maxRarity = GetPortRarityType("maxRarityInclusive", methodParams);
            
            // An Invalid max is read as Legendary, so an unset upper bound counts up to Legendary.
            maxRarity = maxRarity == RarityType.Invalid ? RarityType.Legendary : maxRarity;

            // An invalid player handle gives a count of 0 without touching any database.
            if (playerHandle.IsInvalid)
            {
                return 0;
            }
            
            var worldState = methodParams.worldStateRo;
            var inventoryDB = worldState.GetInventoryDBRo();
            var equipmentDB = worldState.GetEquipmentDBRo();
            var numVestiges = 0;
            
            foreach (var inventoryHandle in worldState.GetInventoryDBRo().GetInventoryStates(playerHandle))
            {
                // Each inventory handle is resolved to its location for this player. A slot passes
                // the filter below only if its location is an active equipment location, accepts
                // Equipment items, and has an index that converts to an accessory paperdoll slot.
                var location = inventoryDB.GetInventoryLocation(playerHandle, inventoryHandle);
                
                //filter for equipment slots
                if (!location.Type.IsActiveEquipmentLocation()
                    || !location.DoesAcceptItemOfType(EntityType.Equipment)
                    || !PaperdollLocationTypeHelper.IsAccessorySlot(PaperdollLocationTypeHelper.LocationIndexToPaperdollType(location.Index)))
                {
                    continue;
                }
                
                // get the equipment state so we can access item data
                var equipEntityHandle = inventoryDB.GetItemEntityHandle(playerHandle, inventoryHandle);
                // The item entity in the slot must have an equipment state. Otherwise the slot is
                // skipped, because the item data id comes from that state.
                if (!equipmentDB.TryGetEquipmentStateRo(equipEntityHandle, out var equipmentState))
                {
                    continue;
                }

                var itemDataId = equipmentState.GetItemDataId();
                // The item data id is looked up in the asset library as EquipmentData. If there is
                // no matching data, the slot is not counted.
                if (!methodParams.assetLibrary.TryGetData(itemDataId, out EquipmentData vestData))
                {
                    continue;
                }
                
                // is it in range?
                if (vestData.Rarity < minRarity || vestData.Rarity > maxRarity)
                {
                    // Both bounds are inclusive. When the minimum equals the maximum, only items
                    // of exactly that rarity count.
                    continue;
                }
                
                // yes, it is an equipped vestige and it's rarity is in range!
                numVestiges++;
            }

            // The result is the number of slots that passed every filter, and 0 when none did.
            return numVestiges;
        }
    }
}
