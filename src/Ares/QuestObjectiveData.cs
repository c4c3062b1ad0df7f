/*
 * Describes one quest objective: its sub-objectives, its HUD and player-record settings, and an
 * optional composite goal whose required progress can scale with how many players take part. The
 * scale is a fixed-point multiplier picked by player count, and only
 * GetCompositeObjectiveRequiredProgressForPlayerCount reads it and the base requirement.
 */
using System;
using System.Collections.Generic;
using FixedPointy;
using UnityEngine;
using static FixedPointy.FixedPointyExtensions;

namespace LansaLix.Ares
{
    [Serializable]
    public sealed class QuestObjectiveData
    {
        [SerializeField]
        private List<QuestSubObjectiveData> subObjectives = new List<QuestSubObjectiveData>();

        [SerializeField]
        private bool clearPreviousObjectivesInHUD = true;

        [SerializeField]
        private PlayerRecordVariableData activePlayerRecord;

        [SerializeField]
        [Space]
        private bool isCompositeObjective;

        [SerializeField]
        [Localize(false)]
        private string compositeObjectiveDescription = string.Empty;

        [SerializeField]
        private int compositeObjectiveRequiredProgress;

        /// <summary>
        /// Indexed by player count minus one, and the last entry covers every larger party; an
        /// empty list means no scaling.
        /// </summary>
        [SerializeField]
        private List<FixedPointy.Fix> compositeObjectiveRequiredProgressScalePerPlayerCount = new List<FixedPointy.Fix>();

        [SerializeField]
        private bool hideCompositveObjectiveCount;

        [SerializeField]
        [Space]
        private bool trackRelatedPassives;

        public List<QuestSubObjectiveData> SubObjectives => this.subObjectives;
        public bool ClearPreviousObjectivesInHUD => this.clearPreviousObjectivesInHUD;
        public PlayerRecordVariableData ActivePlayerRecord => this.activePlayerRecord;
        public bool IsCompositeObjective => this.isCompositeObjective;
        public string CompositeObjectiveDescription => this.compositeObjectiveDescription;
        public bool HideCompositveObjectiveCount => this.hideCompositveObjectiveCount;
        public bool TrackRelatedPassives => this.trackRelatedPassives;

        /// <summary>
        /// With a scale list, takes the entry at playerCount - 1, clamped into the list's range,
        /// multiplies the base requirement by it in fixed point, and converts the product to int.
        /// With no scales, the base value is returned unchanged. Example: base 10 with scales [1,
        /// 1.5, 2] gives 10 for one player, 15 for two, and 20 for three or more. A count of zero
        /// or less clamps to the first entry and gives 10.
        /// </summary>
        public int GetCompositeObjectiveRequiredProgressForPlayerCount(int playerCount)
        {
            if (this.compositeObjectiveRequiredProgressScalePerPlayerCount.Count > 0)
            {
                int scaleIndex = Math.Clamp(playerCount - 1, 0, this.compositeObjectiveRequiredProgressScalePerPlayerCount.Count - 1);
                Fix scale = this.compositeObjectiveRequiredProgressScalePerPlayerCount[scaleIndex];

                return (scale * (Fix)this.compositeObjectiveRequiredProgress).ToInt();
            }

            return this.compositeObjectiveRequiredProgress;
        }
    }
}
