/*
 * Describes one tutorial step as a serializable record that is edited in the inspector and exposed
 * read-only. A step carries its TutorialStateName, text keys for a title, a description and a
 * gamepad description, and dialog options. It also has flags that block input, end turn or
 * abilities, an optional move target relative to the combat origin, and a set of UI highlight
 * flags. TutorialStateTransition refers to steps through the same name type.
 */
using System;
using FixedPointy;
using UnityEngine;

namespace LansaLix.Ares
{
	[Serializable]
	public class TutorialState
	{
		[SerializeField] private TutorialStateName stateName;

		/// <summary>
		/// The stored strings are exposed as TitleKey, DescriptionKey and GamepadDescriptionKey, so
		/// they hold localization keys, not display text.
		/// </summary>
		[Localize(HasExtraData = true)]
		[SerializeField] private string title = string.Empty;

		[Localize(ShouldSpecifyContext = true, IsTalk = true, HasExtraData = true)]
		[Description]
		[SerializeField] private string description = string.Empty;

		[Localize(ShouldSpecifyContext = true, IsTalk = true, HasExtraData = true)]
		[Description]
		[SerializeField] private string gamepadDescription = string.Empty;

		[SerializeField] private bool useModalDialog;
		[SerializeField] private TutorialStateDialogSide dialogSide;

		[SerializeField] private bool blockInput;
		[SerializeField] private bool blockEndTurn;
		[SerializeField] private bool blockAllAbilities;
		/// <summary>
		/// Both ability blocks are stored independently; nothing here ranks one over the other when
		/// both are set.
		/// </summary>
		[SerializeField] private bool blockAllAbilitiesExceptFirst;

		/// <summary>
		/// The vector has no unset state of its own and starts at FixVec2.Zero, so this flag is
		/// what marks a move target as present.
		/// </summary>
		[SerializeField] private bool hasTargetMovePosition;
		[SerializeField] private FixVec2 targetMovePositionRelativeToCombatOrigin = FixVec2.Zero;
		[SerializeField] private bool targetMovePositionIsNextToEnemy;

		/// <summary>
		/// Each highlight flag is independent, so one step may highlight several elements at once.
		/// </summary>
		[SerializeField] private bool highlightEnemy;
		[SerializeField] private bool highlightOrb;
		[SerializeField] private bool highlightMana;
		[SerializeField] private bool highlightHealth;
		[SerializeField] private bool highlightEndTurn;
		[SerializeField] private bool highlightFirstAbility;
		[SerializeField] private bool highlightCritAbility;
		[SerializeField] private bool highlightStatScreenButton;
		[SerializeField] private bool highlightPartyScreenButton;
		[SerializeField] private bool highlightVestigeSetArea;

		public TutorialStateName StateName => stateName;
		public string TitleKey => title;
		public string DescriptionKey => description;
		public string GamepadDescriptionKey => gamepadDescription;
		public bool UseModalDialog => useModalDialog;
		public TutorialStateDialogSide DialogSide => dialogSide;
		public bool BlockInput => blockInput;
		public bool BlockEndTurn => blockEndTurn;
		public bool BlockAllAbilities => blockAllAbilities;
		public bool BlockAllAbilitiesExceptFirst => blockAllAbilitiesExceptFirst;
		public bool HasTargetMovePosition => hasTargetMovePosition;
		public FixVec2 TargetMovePositionRelativeToCombatOrigin => targetMovePositionRelativeToCombatOrigin;
		public bool TargetMovePositionIsNextToEnemy => targetMovePositionIsNextToEnemy;
		public bool HighlightEnemy => highlightEnemy;
		public bool HighlightOrb => highlightOrb;
		public bool HighlightMana => highlightMana;
		public bool HighlightHealth => highlightHealth;
		public bool HighlightEndTurn => highlightEndTurn;
		public bool HighlightFirstAbility => highlightFirstAbility;
		public bool HighlightCritAbility => highlightCritAbility;
		public bool HighlightStatScreenButton => highlightStatScreenButton;
		public bool HighlightPartyScreenButton => highlightPartyScreenButton;
		public bool HighlightVestigeSetArea => highlightVestigeSetArea;
	}
}
