/*
 * Describes one aura a totem can project. Its name, description and icon keys are forwarded from
 * the required helperData, and its visual effect is an Addressables component reference. Its
 * gameplay comes from a required status effect, optionally gated by a second status effect and
 * paired with a team alignment.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace LansaLix.Ares {
    public sealed class TotemAuraData : BaseData, INameable, IDescribeable {
        [SerializeField]
        [AssertNotNull]
        private HelperData helperData;

        [SerializeField]
        private ComponentReferenceFxTotemAura assetTotemAuraFX;
        
        [SerializeField]
        [AssertNotNull]
        private StatusEffectData statusEffect;

        /// <summary>
        /// Optional. TryGetUnlockedByStatusEffect reports whether it is set and always passes the
        /// field out.
        /// </summary>
        [SerializeField]
        private StatusEffectData unlockedByStatusEffect;

        [SerializeField]
        private TeamAlignment teamAlignment;

        public string NameKey {
            get { return helperData.NameKey; }
        }

        public string DebugName {
            get { return $"{typeof(TotemAuraData).Name}-{name} ({NameKey} {Guid})"; }
        }

        public string DescriptionKey {
            get { return helperData.DescriptionKey; }
        }

        public string AssetAddressIcon {
            get { return helperData.AssetAddressIcon; }
        }

        public bool UseCounterBacking {
            get { return helperData.UseCounterBacking; }
        }
        
        public HelperData HelperData {
            get { return helperData; }
        }
        
        /// <summary>
        /// The component reference's AssetGUID, or an empty string when unset.
        /// </summary>
        public string AssetAddressTotemAuraFx {
            get { return assetTotemAuraFX?.AssetGUID ?? string.Empty; }
        }
        
        public StatusEffectData StatusEffect {
            get { return statusEffect; }
        }

        public bool TryGetUnlockedByStatusEffect(out StatusEffectData value) {
            bool result = (unlockedByStatusEffect != null);
            value = unlockedByStatusEffect;
            return result;
        }

        public TeamAlignment TeamAlignment {
            get { return teamAlignment; }
        }
    }
}
