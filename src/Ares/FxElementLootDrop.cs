/*
 * Loot-drop effect piece that reports its configured element type and tints up to two particle
 * systems with a rarity color. SetRarityColor changes only the start color, so particles already
 * emitted keep their old color.
 */
using UnityEngine;

namespace LansaLix.Ares
{
    [AddComponentMenu("FxElement LootDrop")]
    public class FxElementLootDrop : FxElement
    {
        public enum ElementType
        {
            Pickup = 0,
            PickupWithRarity = 1,
        };
        
        public ElementType GetElementType()
        {
            return type;
        }

        public virtual void SetRarityColor(Color rarityColor)
        {
            if (particleEffectPrimary != null)
            {
                // MainModule is a struct that wraps the particle system, so assigning through this
                // local copy still changes the system.
                var main = particleEffectPrimary.main;
                main.startColor = rarityColor;
            }
            
            if (particleEffectSecondary != null)
            {
                var main = particleEffectSecondary.main;
                main.startColor = rarityColor;
            }
        }

        [Space, SerializeField] private ElementType type;
        [AssertNotNull, SerializeField] private ParticleSystem particleEffectPrimary;
        /// <summary>
        /// Optional; the primary system is asserted non-null, this one may be left unassigned.
        /// </summary>
        [SerializeField] private ParticleSystem particleEffectSecondary;
    }
}
