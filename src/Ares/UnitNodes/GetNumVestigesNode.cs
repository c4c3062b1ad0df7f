/*
 * Counts the items a player entity holds in active accessory equipment slots whose equipment
 * rarity lies between two inclusive bounds, and returns that count on port "output". It walks
 * every inventory location of the player in the read-only world state. It keeps locations that are
 * active equipment, accept equipment and map to an accessory paperdoll slot. For each kept
 * location it looks up the item's equipment state and then its EquipmentData in the asset library
 * to compare rarity. Other port names and an invalid player handle give 0.
 */
using LansaLix.Ares.SharedSOs;
using LansaLix.Ares.WorldHandle;
using UnityEngine;

namespace LansaLix.Ares.UnitNodes
{
    public sealed class GetNumVestigesNode : ActionNodeBase, IActionNodeInteger
    {
        public override string GetDescription()
        {
            return $"Returns the number of vestiges equipped, within the given rarity";
        }

        public int GetInteger(string portName, ActionNodeMethodParameters methodParams)
        {
            if (portName != "output")
            {
                return 0;
            }
            EntityHandle playerEntityHandle = GetPortEntityHandle("playerHandle", methodParams);
            RarityType minRarity = GetPortRarityType("minRarityInclusive", methodParams);
            RarityType maxRarity = GetPortRarityType("maxRarityInclusive", methodParams);
            // An Invalid upper bound is replaced by Legendary, so leaving maxRarityInclusive unset
            // caps the range at Legendary. The lower bound is used as read.
            maxRarity = maxRarity == RarityType.Invalid ? RarityType.Legendary : maxRarity;

            if (playerEntityHandle.IsInvalid)
            {
                return 0;
            }

            WorldState.IReadonly worldReadonly = methodParams.worldStateRo;
            InventoryDB.IReadonly inventoryDBReadonly = worldReadonly.GetInventoryDBRo();
            EquipmentDB.IReadonly equipmentDB = worldReadonly.GetEquipmentDBRo();
            int count = 0;
            foreach (Handle<Inventory> come in worldReadonly.GetInventoryDBRo().GetInventoryStates(playerEntityHandle))
            {
                InventoryLocation location = inventoryDBReadonly.GetInventoryLocation(playerEntityHandle, come);
                // A slot is inspected only if it passes all three location tests, so items in
                // non-equipment inventories or in non-accessory paperdoll slots never count.
                if (InventoryLocationTypeHelper.IsActiveEquipmentLocation(location.Type) && location.DoesAcceptItemOfType(EntityType.Equipment) && PaperdollLocationTypeHelper.IsAccessorySlot(PaperdollLocationTypeHelper.LocationIndexToPaperdollType(location.Index)))
                {
                    EntityHandle handle = inventoryDBReadonly.GetItemEntityHandle(playerEntityHandle, come);
                    if (equipmentDB.TryGetEquipmentStateRo(handle, out var equipmentState))
                    {
                        string dataId = equipmentState.GetItemDataId();
                        // A slot whose item has no equipment state, or whose data id is not found
                        // in the asset library, is skipped rather than counted. Both bounds are
                        // inclusive, so an item whose rarity equals either bound adds 1.
                        if (methodParams.assetLibrary.TryGetData<EquipmentData>(dataId, out var equipmentData) && equipmentData.Rarity >= minRarity
                            && equipmentData.Rarity <= maxRarity)
                        {
                            count++;
                        }
                    }
                }
            }
            return count;
        }

        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortEntityHandle playerHandle = new();
        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortRarityType minRarityInclusive = new PortRarityType();
        [SerializeField, Input(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Override)] private PortRarityType maxRarityInclusive = new PortRarityType();
        [SerializeField, Output(typeConstraint: TypeConstraint.Strict, connectionType = ConnectionType.Multiple)] private PortInteger output = new();
    }
}
