using System;
using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// How an ability's range is measured and shown: the ranges the tree names.
    /// </summary>
    public enum RangeMode
    {
        AttackTarget,
        ClickAOE,
        Cone,
        Drag,
        HealTarget,
        IndestructibleTotem,
        Movement,
        MultipleTargetsAreaAttack,
        MultipleTargetsDrag,
        MultipleTargetsEnemiesOnly,
        MultipleTargetsFar,
        MultipleTargetsFriendliesOnly,
        MultipleTargetsMeleeOnly,
        MultipleTargetsNear,
        OffensiveTarget,
        Passive,
        Proximity,
        Radius,
        RuhnstoneStraightLineTargetLimit,
        SecondarySkillshot,
        SecondaryStraightLine,
        Self,
        StraightLine,
        Totem,
        TotemRadialDistance,
    }
}

namespace LansaLix.Ares.SharedSOs
{
    /// <summary>
    /// How an ability or action picks its targets.
    /// </summary>
    [Serializable]
    public sealed partial class TargetInfo : TargetInfo.IReadonly
    {
        [SerializeField] private RangeMode rangeMode;

        public RangeMode GetRangeMode() => rangeMode;

        public partial interface IReadonly
        {
            RangeMode GetRangeMode();
        }
    }
}
