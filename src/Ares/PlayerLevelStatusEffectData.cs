/*
 * Pairs a status effect with an additive flag. Both are set only by Unity serialization, since the
 * type has no setters and no constructor arguments.
 */
namespace LansaLix.Ares {
    [System.Serializable]
    public sealed class PlayerLevelStatusEffectData
    {
        public StatusEffectData StatusEffectData
        {
            get { return statusEffectData; }
        }

        public bool IsAdditive
        {
            get { return isAdditive; }
        }
        
        [UnityEngine.SerializeField]
        private StatusEffectData statusEffectData;
        
        [UnityEngine.SerializeField]
        private bool isAdditive;
    }
}
