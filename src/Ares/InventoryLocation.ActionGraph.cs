namespace LansaLix.Ares
{
    public enum InventoryLocationType : byte
    {
        None = 0,
        Paperdoll,
    }

    /// <summary>
    /// One slot: a location type plus a slot index within it.
    /// </summary>
    public struct InventoryLocation
    {
        private InventoryLocationType type;
        private int index;

        public InventoryLocationType Type => type;
        public int Index => index;

        public bool DoesAcceptItemOfType(EntityType itemType)
        {
            return InventoryLocationTypeHelper.DoesAcceptItemOfType(type, itemType);
        }
    }
}
