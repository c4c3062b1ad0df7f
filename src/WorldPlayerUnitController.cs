using FixedPointy;

namespace LansaLix
{
    /// <summary>
    /// A player's unit: the local player's or a remote one's, named for debugging by its network
    /// side.
    /// </summary>
    public abstract class WorldPlayerUnitController : WorldUnitController
    {
        public abstract string DebugNetworkType { get; }

        /// <summary>
        /// The unit walks to the position rather than being placed there.
        /// </summary>
        public abstract void SetUnitWorldPositionWithMoveAnimation(FixVec2 setWorldPosition);
    }
}
