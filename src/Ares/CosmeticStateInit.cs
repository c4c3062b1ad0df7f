namespace LansaLix.Ares
{
    /// <summary>
    /// What a cosmetic state is made from: the cosmetic and the slot it is worn in.
    /// </summary>
    public struct CosmeticStateInit
    {
        public string cosmeticGuid;
        public CosmeticSlotType cosmeticSlot;
    }
}
