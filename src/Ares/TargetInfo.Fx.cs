using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares.SharedSOs
{
    /// <summary>
    /// The reach and shape of the targeting: its range, its width (a cone's angle in degrees, a
    /// line's breadth, a ring's diameter), who it may hit, and how a hit's damage scales with
    /// distance.
    /// </summary>
    public sealed partial class TargetInfo
    {
        [SerializeField] private Range range = new Range(0, 0);
        [SerializeField] private FixWrapper width;
        [SerializeField] private bool doesIgnoreRange;
        [SerializeField] private TeamAlignment teamAlignment;
        [SerializeField] private bool isTotemAura;
        [SerializeField] private int numBounces;
        [SerializeField] private int numSegments;
        [SerializeField] private bool useCustomSegments;
        [SerializeField] private List<float> customSegments = new List<float>();

        public Range.IReadonly GetRangeRo() => range;
        public FixedPointy.Fix GetWidth() => width.ToFix();
        public bool GetDoesIgnoreRange() => doesIgnoreRange;
        public TeamAlignment GetTeamAlignment() => teamAlignment;
        public bool IsTotemAura => isTotemAura;
        public int NumBounces => numBounces;
        public int NumSegments => numSegments;
        public bool UseCustomSegments => useCustomSegments;

        /// <summary>
        /// Each segment's share of the width, in percent.
        /// </summary>
        public IReadOnlyList<float> CustomSegments => customSegments;

        public partial interface IReadonly
        {
            Range.IReadonly GetRangeRo();
            FixedPointy.Fix GetWidth();
            bool GetDoesIgnoreRange();
            TeamAlignment GetTeamAlignment();
            bool IsTotemAura { get; }
            int NumBounces { get; }
            int NumSegments { get; }
            bool UseCustomSegments { get; }
            IReadOnlyList<float> CustomSegments { get; }
        }
    }
}
