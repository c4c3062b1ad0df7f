namespace LansaLix.Ares
{
    /// <summary>
    /// A state container that folds its state into a VerifyHash, so peers can compare states.
    /// </summary>
    public interface IVerifyHash
    {
        int GetVerifyHash(VerifyHash hash);
    }

    /// <summary>
    /// An order-dependent hash that the state containers advance value by value.
    /// </summary>
    public sealed class VerifyHash
    {
        public int hash;

        public void Advance(int value)
        {
            hash = unchecked(hash * 31 + value);
        }

        public void Advance(string value)
        {
            Advance((int)CoreCRC.GenerateCRC(value));
        }
    }
}
