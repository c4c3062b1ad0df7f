using System.Collections.Generic;
using LansaLix.EcsEventSystem;

namespace LansaLix
{
    /// <summary>
    /// Sequences the world's events against the visuals: the systems that hold a world or stage
    /// change until their outros are done, and how long an ability's effects ask the combat to
    /// wait.
    /// </summary>
    public static partial class EventOrchestrationSystem
    {
        public sealed partial class State : State.IScheduleRequest
        {
            public readonly HashSet<SystemId> worldChangeWaits = new HashSet<SystemId>();
            public readonly HashSet<SystemId> stageChangeWaits = new HashSet<SystemId>();
            public readonly Dictionary<EntityHandle, float> abilityFxWaitDurations = new Dictionary<EntityHandle, float>();

            public void RequestWorldChangeWaitForSystem(SystemId systemId, bool isWaiting) => SetWait(worldChangeWaits, systemId, isWaiting);

            public void RequestStageChangeWaitForSystem(SystemId systemId, bool isWaiting) => SetWait(stageChangeWaits, systemId, isWaiting);

            /// <summary>
            /// A request made on the ability's play replaces any earlier one for the caster; one
            /// made later (isOnPlayed false, at the impact) adds to what is still asked.
            /// </summary>
            public void RequestAbilityFxScheduledWaitDuration(EntityHandle caster, bool isOnPlayed, float waitDuration)
            {
                abilityFxWaitDurations.TryGetValue(caster, out float current);
                abilityFxWaitDurations[caster] = isOnPlayed ? waitDuration : current + waitDuration;
            }

            private static void SetWait(HashSet<SystemId> waits, SystemId systemId, bool isWaiting)
            {
                if (isWaiting)
                {
                    waits.Add(systemId);
                }
                else
                {
                    waits.Remove(systemId);
                }
            }

            public partial interface IScheduleRequest
            {
                void RequestWorldChangeWaitForSystem(SystemId systemId, bool isWaiting);
                void RequestStageChangeWaitForSystem(SystemId systemId, bool isWaiting);
                void RequestAbilityFxScheduledWaitDuration(EntityHandle caster, bool isOnPlayed, float waitDuration);
            }
        }
    }
}
