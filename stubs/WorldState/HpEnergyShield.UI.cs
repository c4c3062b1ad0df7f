// Stand-in for the simulation's health value (not rebuilt here): its hash, for telling whether a shown value changed.
namespace LansaLix.Ares
{
    public partial struct HpEnergyShield : IVerifyHash
    {
        public int GetVerifyHash(VerifyHash hash)
        {
            hash.Advance(hp);
            hash.Advance(maxHp);
            hash.Advance(energyShield);
            return hash.hash;
        }
    }
}
