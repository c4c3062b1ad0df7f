using System;
using System.Collections.Generic;
using UnityEngine;

namespace LansaLix.Ares
{
    /// <summary>
    /// The states an interactable goes through and the transitions between them.
    /// </summary>
    [Serializable]
    public sealed class InteractionStateMachine
    {
        public enum SynchronizationMode
        {
            SharedForAllClients,
            InstancedForLocalClient,
        }

        /// <summary>
        /// The index of the state an interactable starts in, or -1 for none.
        /// </summary>
        [SerializeField] private int defaultStateIndex = -1;
        [SerializeField] private List<InteractionStateTransition> transitions = new List<InteractionStateTransition>();
        [SerializeField] private SynchronizationMode synchronizationMode;

        /// <summary>
        /// The indices of the states in which the interactable has collision.
        /// </summary>
        [SerializeField] private List<int> collidingStateIndices = new List<int>();

        public SynchronizationMode GetSynchronizationMode() => synchronizationMode;

        public bool CanCollideInState(InteractionStateHandle stateHandle) => collidingStateIndices.Contains(stateHandle.index);

        public bool TryGetDefaultInteractionStateHandle(out InteractionStateHandle stateHandle)
        {
            stateHandle = new InteractionStateHandle(defaultStateIndex);
            return defaultStateIndex >= 0;
        }

        public bool TryGetInteractionStateTransition(InteractionStateTransitionHandle handle, out InteractionStateTransition transition, bool expectToFind)
        {
            if (handle.index >= 0 && handle.index < transitions.Count)
            {
                transition = transitions[handle.index];
                return true;
            }

            Log.Assert(LogGroups.Gameplay, expectToFind is false, $"Transition {handle.index} not found");
            transition = null;
            return false;
        }
    }

    /// <summary>
    /// Names a state of an interaction state machine by its index.
    /// </summary>
    [Serializable]
    public readonly struct InteractionStateHandle
    {
        public static readonly InteractionStateHandle StateHandleInvalid = new InteractionStateHandle(-1);

        public readonly int index;

        public InteractionStateHandle(int setIndex)
        {
            index = setIndex;
        }
    }

    /// <summary>
    /// Names a transition of an interaction state machine by its index.
    /// </summary>
    [Serializable]
    public readonly struct InteractionStateTransitionHandle
    {
        public readonly int index;

        public InteractionStateTransitionHandle(int setIndex)
        {
            index = setIndex;
        }
    }
}
