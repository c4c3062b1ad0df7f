namespace LansaLix.Ares
{
    /// <summary>
    /// A quest's cosmetic reward granted in the world and not yet confirmed by the backend. Its
    /// transaction guid names the grant: one per quest and cosmetic. The save keeps it as
    /// Networking.PendingQuestReward.
    /// </summary>
    public sealed class PendingQuestReward : IVerifyHash, PendingQuestReward.IReadonly
    {
        public interface IReadonly : IVerifyHash
        {
            string GetQuestDataGuid();
            string GetCosmeticDataGuid();
            int GetNumGrantFailures();
            string GetTransactionGuid();
        }

        private readonly string questDataGuid;
        private readonly string cosmeticDataGuid;
        private int numGrantFailures;

        public PendingQuestReward(string setQuestDataGuid, string setCosmeticDataGuid, int setNumGrantFailures)
        {
            questDataGuid = setQuestDataGuid;
            cosmeticDataGuid = setCosmeticDataGuid;
            numGrantFailures = setNumGrantFailures;
        }

        public string GetQuestDataGuid() { return questDataGuid; }
        public string GetCosmeticDataGuid() { return cosmeticDataGuid; }
        public int GetNumGrantFailures() { return numGrantFailures; }
        public string GetTransactionGuid() { return questDataGuid + ":" + cosmeticDataGuid; }
        public void IncrementNumGrantFailures() { ++numGrantFailures; }

        public int GetVerifyHash(VerifyHash hash)
        {
            hash.Advance(questDataGuid);
            hash.Advance(cosmeticDataGuid);
            hash.Advance(numGrantFailures);
            return hash.hash;
        }
    }
}
