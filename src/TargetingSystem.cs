/*
 * Holds the local player's targeting state as public fields, with a read-only interface that other
 * systems can be given in its place. The target list is readonly, so it stays the same list for
 * the state's lifetime. The ping fields start at invalid, none and zero until something sets them.
 */
using System.Collections.Generic;
using FixedPointy;
using LansaLix.Ares;

namespace LansaLix
{
    /// <summary>
    /// The local player's aim: the units the ability being aimed would hit, and the entity last
    /// pinged.
    /// </summary>
    public static partial class TargetingSystem
    {
        public sealed partial class State : State.IReadonly
        {
            /// <summary>
            /// Handed out as a read-only collection of this same list, so readers see later changes
            /// to it.
            /// </summary>
            public readonly List<EntityHandle> targetUnitHandles = new List<EntityHandle>();
            public EntityHandle pingedEntityHandle = EntityHandle.InvalidEntity;
            public EntityType pingedEntityType = EntityType.None;
            public FixVec2 pingedEntityPosition = FixVec2.Zero;
            public Fix pingedEntityTargetingRadius = Fix.Zero;

            public IReadOnlyCollection<EntityHandle> GetTargetUnitHandles() => targetUnitHandles;
            public EntityHandle GetPingedEntityHandle() => pingedEntityHandle;
            public EntityType GetPingedEntityType() => pingedEntityType;
            public FixVec2 GetPingedEntityPosition() => pingedEntityPosition;
            public Fix GetPingedEntityTargetingRadius() => pingedEntityTargetingRadius;

            public partial interface IReadonly
            {
                IReadOnlyCollection<EntityHandle> GetTargetUnitHandles();
                EntityHandle GetPingedEntityHandle();
                EntityType GetPingedEntityType();
                FixVec2 GetPingedEntityPosition();
                Fix GetPingedEntityTargetingRadius();
            }
        }
    }
}
