namespace LansaLix.Ares
{
    /// <summary>
    /// Where in a unit's inventory a slot sits.
    /// </summary>
    public enum InventoryLocationType : byte
    {
        None = 0,
        Paperdoll,
    }

    public static class InventoryLocationTypeHelper
    {
        /// <summary>
        /// Slots of a location type; the tree names no count of paperdoll slots, so every
        /// non-negative paperdoll index is a slot.
        /// </summary>
        public static int GetMaxNumSlots(InventoryLocationType type)
        {
            return type == InventoryLocationType.Paperdoll ? int.MaxValue : 0;
        }

        /// <summary>
        /// The paperdoll holds equipment; no location holds anything else.
        /// </summary>
        public static bool DoesAcceptItemOfType(InventoryLocationType type, EntityType itemType)
        {
            return type == InventoryLocationType.Paperdoll && itemType == EntityType.Equipment;
        }

        /// <summary>
        /// Equipment on the paperdoll is worn, so its stats apply to the unit.
        /// </summary>
        public static bool IsActiveEquipmentLocation(InventoryLocationType type)
        {
            return type == InventoryLocationType.Paperdoll;
        }

        public static string GetLocationIndexDebugName(InventoryLocationType type, int index)
        {
            return index.ToString();
        }
    }
}
