// Stand-in for the simulation's value types of a unit's health and look (not rebuilt here).
namespace LansaLix.Ares
{
    public partial struct HpEnergyShield
    {
        public int hp;
        public int maxHp;
        public int energyShield;
    }

    public struct HairTints
    {
    }

    public partial struct CharacterFaceDecalPlacement
    {
    }
}
