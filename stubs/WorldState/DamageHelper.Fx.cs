// Stand-in for the simulation's damage helpers (continued), as the targeting guides read them: how many scaled-distance segments a hit at a distance reaches is the simulation's rule, so none is reached.
using FixedPointy;
using LansaLix.Ares.SharedSOs;

namespace LansaLix.Ares
{
    public static partial class DamageHelper
    {
        public static int GetAppliedScaledDistanceSegments(FixVec2 origin, FixVec2 hitPosition, Fix hitRadius, TargetInfo.IReadonly targetInfo) => 0;
    }
}
