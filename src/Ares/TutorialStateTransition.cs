/*
 * Serializable record that pairs a source and a target tutorial state name with a trigger; it only
 * stores and exposes these three values.
 */
using System;
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares
{
	[Serializable]
	public class TutorialStateTransition
	{
		[SerializeField] private TutorialStateName stateFrom;
		[SerializeField] private TutorialStateName stateTo;
		[SerializeField] private TutorialStateTransitionTrigger transitionTrigger;

		public TutorialStateName StateFrom => stateFrom;
		public TutorialStateName StateTo => stateTo;
		public TutorialStateTransitionTrigger TransitionTrigger => transitionTrigger;
	}
}
