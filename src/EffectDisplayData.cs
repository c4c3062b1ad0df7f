/*
 * Asset grouping references to the condition and range display data used to display effects.
 */
using LansaLix.Ares;
using UnityEngine;

[CreateAssetMenu(fileName = "EffectDisplayData", menuName = "Artemis/Display/EffectDisplayData")]
public class EffectDisplayData : ScriptableObject
{
    public ConditionDisplayData conditionDisplayData;
    public RangeDisplayData rangeDisplayData;
}
