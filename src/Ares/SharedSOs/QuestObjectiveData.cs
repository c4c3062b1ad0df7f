/*
 * Holds one quest objective's serialized settings: its sub-objectives, a HUD-clearing flag, an
 * optional player record and composite-objective options.
 * GetCompositeObjectiveRequiredProgressForPlayerCount scales the composite required progress by
 * player count using a list of fixed-point multipliers.
 */
using System;
using System.Collections.Generic;
using FixedPointy;
using LansaLix.Ares;
using LansaLix.SharedDataLoader.UnityEngine;

namespace LansaLix.Ares.SharedSOs {
	[Serializable]
	public sealed class QuestObjectiveData {
		public List<QuestSubObjectiveData> SubObjectives => subObjectives;

		[SerializeField] private List<QuestSubObjectiveData> subObjectives = new();

		public bool ClearPreviousObjectivesInHUD => clearPreviousObjectivesInHUD;

		/// <summary>
		/// Defaults to true, so a new objective clears earlier ones from the HUD unless this is
		/// turned off.
		/// </summary>
		[SerializeField] private bool clearPreviousObjectivesInHUD = true;

		[SerializeField] private PlayerRecordVariableData activePlayerRecord;

		public PlayerRecordVariableData ActivePlayerRecord => activePlayerRecord;

		[Space]
		[SerializeField] private bool isCompositeObjective;
		[SerializeField, Localize(false)] private string compositeObjectiveDescription = String.Empty;

		[SerializeField] private int compositeObjectiveRequiredProgress;
		[SerializeField] private bool hideCompositveObjectiveCount;

		[Space]
		[SerializeField] private bool trackRelatedPassives;

		public bool IsCompositeObjective => isCompositeObjective;
		public string CompositeObjectiveDescription => compositeObjectiveDescription;
		public bool HideCompositveObjectiveCount => hideCompositveObjectiveCount;
		public bool TrackRelatedPassives => trackRelatedPassives;

		public int GetCompositeObjectiveRequiredProgressForPlayerCount(int playerCount) {
			if (compositeObjectiveRequiredProgressScalePerPlayerCount.Count > 0) {
				// Player count maps to entry playerCount - 1, clamped into the list. For example,
				// with multipliers [1, 1.5], required progress 10 and 3 players, the index clamps
				// to 1, giving 1.5 * 10 = 15. A count of 0 or less uses the first entry.
				int index = Math.Clamp(playerCount - 1, 0, compositeObjectiveRequiredProgressScalePerPlayerCount.Count - 1);
				return (compositeObjectiveRequiredProgressScalePerPlayerCount[index] * (Fix)compositeObjectiveRequiredProgress).ToInt();
			}
			// An empty multiplier list leaves the required progress unscaled.
			return compositeObjectiveRequiredProgress;
		}

		[SerializeField] private List<FixedPointy.Fix> compositeObjectiveRequiredProgressScalePerPlayerCount = new();
	}
}
