/*
 * Serialized list of stat and status effect pairings. Each StatusDamageBonus names a stat and the
 * status effect it requires, with both marked required, and the container exposes the entries as a
 * read-only collection.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    [System.Serializable]
    public sealed class StatusDamageBonus
    {
        [AssertNotNull] [SerializeField] private StatData statData;
        [AssertNotNull] [SerializeField] private StatusEffectData requiredStatusEffectData;
        
        public StatData StatData => statData;
        public StatusEffectData RequiredStatusEffectData => requiredStatusEffectData;
    }
    
    public sealed class StatusDamageBonusesData : BaseData
    {
        [SerializeField] private List<StatusDamageBonus> entries = new List<StatusDamageBonus>();
        public IReadOnlyCollection<StatusDamageBonus> Entries => entries;
    }
}
