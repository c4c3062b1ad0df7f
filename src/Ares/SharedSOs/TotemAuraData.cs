/*
 * Describes one totem aura: its text and icon from the required helperData, an FX address, the
 * required status effect it carries, an optional unlocking status effect, and a team alignment.
 */
using LansaLix.Ares;
using LansaLix.SharedDataLoader;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    public sealed class TotemAuraData : BaseData, INameable, IDescribeable
    {
        [AssertNotNull]
        [SerializeField] HelperData helperData;
        [SerializeField] ComponentReferenceFxTotemAura assetTotemAuraFX;
        [SerializeField]
        [AssertNotNull]
        StatusEffectData statusEffect = null;
        
        [SerializeField] StatusEffectData unlockedByStatusEffect;
        [SerializeField] TeamAlignment teamAlignment;

        public string NameKey => helperData.NameKey;
        /// <summary>
        /// Reads NameKey, so it needs helperData set.
        /// </summary>
        public string DebugName => "TotemAuraData-" + name + " (" + NameKey + " " + Guid+")";
        public string DescriptionKey => helperData.DescriptionKey;
        public string AssetAddressIcon => helperData.AssetAddressIcon;
        public bool UseCounterBacking => helperData.UseCounterBacking;
        public HelperData HelperData => helperData;
        
        public string AssetAddressTotemAuraFx => assetTotemAuraFX?.AssetGUID ?? string.Empty;

        public StatusEffectData StatusEffect => statusEffect;
        /// <summary>
        /// Always assigns value; false means the aura has no unlocking status effect, and a missing
        /// reference also counts as unset.
        /// </summary>
        public bool TryGetUnlockedByStatusEffect(out StatusEffectData value)
        {
            value = unlockedByStatusEffect;
            return unlockedByStatusEffect != null;
        }

        public TeamAlignment TeamAlignment => teamAlignment;
    }
}
