/*
 * Shows a ping marker in one of six modes. The mode chooses which visuals child is active and
 * where it is placed, which timeline the Director property returns, and whether PlayNotification
 * sends a localized notification. SetMode must run before Director is read or PlayNotification is
 * called, since both read the stored mode. Every mode turns on the ring visuals, and the size
 * passed in picks one size-specific asset root.
 */
using System.Collections.Generic;
using UnityEngine.Playables;
using UnityEngine;

namespace LansaLix.Ares
{
	[AddComponentMenu("FxPing")]
	public class FxPing : FxController
	{
		//  Public datatypes
		public enum Mode
		{
			WorldPos,
			OnEnemy,
			OnPlayer,
			OnPlayerViaAbilityHotbar,
			OnInteractable,
			OnPickup,
		}
		
		[Space, SerializeField, AssertNotNull, Tooltip("")] private PlayableDirector timelineOnAbilityHotbar = null;	//  Played when focus is OnPlayerViaAbilityHotbar
		[SerializeField, AssertNotNull, Tooltip("")] private PlayableDirector timelineOnEnemy = null;	//  Played when focus is OnEnemy
		[SerializeField, AssertNotNull, Tooltip("")] private PlayableDirector timelineOnPlayer = null;	//  Played when focus is OnPlayer

		[Space, SerializeField, AssertNotNull , Tooltip("")] private Transform onAbilityHotbarVisuals = null;
		[SerializeField, AssertNotNull , Tooltip("")] private Transform onGroundVisuals = null;
		[SerializeField, AssertNotNull , Tooltip("")] private Transform onEnemyVisuals = null;
		[SerializeField, AssertNotNull , Tooltip("")] private Transform onPlayerVisuals = null;
		[SerializeField, AssertNotNull , Tooltip("")] private Transform onInteractableVisuals = null;
		[SerializeField, AssertNotNull , Tooltip("")] private Transform onPickupVisuals = null;
		[Space, SerializeField, AssertNotNull, Tooltip("")] private Transform ringVisuals = null;	//  Used in all configurations to denote where ping was (world pos or entity)

		[Tooltip("Optional Assets for Small sized Entities should be embedded under this root (toggled on when spawned)")]
		[SerializeField, AssertNotNull]
		private Transform smallAssetsRoot = null;

		[Tooltip("Optional Assets for Medium sized Entities are embedded under this root (toggled on when spawned)")]
		[SerializeField, AssertNotNull]
		private Transform mediumAssetsRoot = null;

		[Tooltip("Optional Assets for Large sized Entities are embedded under this root (toggled on when spawned)")]
		[SerializeField, AssertNotNull]
		private Transform largeAssetsRoot = null;

		[Tooltip("Optional Assets for XLarge sized Entities are embedded under this root (toggled on when spawned)")]
		[SerializeField, AssertNotNull]
		private Transform extraLargeAssetsRoot = null;

		[Tooltip("Optional Assets for XXLarge sized Entities are embedded under this root (toggled on when spawned)")]
		[SerializeField, AssertNotNull]
		private Transform extraExtraLargeAssetsRoot = null;

		private Mode mode;

		/// <summary>
		/// Only three modes have a timeline. WorldPos, OnInteractable and OnPickup fall to the
		/// default branch and return null.
		/// </summary>
		public override PlayableDirector Director
		{
			get
			{
				switch (mode)
				{
					default:
					case Mode.WorldPos:								return null;
					case Mode.OnEnemy:								return timelineOnEnemy;
					case Mode.OnPlayer:								return timelineOnPlayer;
					case Mode.OnPlayerViaAbilityHotbar:				return timelineOnAbilityHotbar;
				}
			}
		}

		/// <summary>
		/// This form passes a zero offset and Small size straight through, skipping the height
		/// adjustment of the other overload. A non-WorldPos visual is therefore placed at the world
		/// origin.
		/// </summary>
		public void SetMode(Mode mode)
		{
			SetModeInternal(mode, Vector3.zero, GenericEntitySize.Small);
		}

		public void SetMode(Mode mode, Vector3 offsetPos, GenericEntitySize size)
		{
			// A height at or below zero is raised to 0.5. For example, an offset of (3, -1, 2)
			// becomes (3, 0.5, 2), so the placed visual never sits at or below y = 0.
			if(offsetPos.y <= 0)
			{
				offsetPos.y = 0.5f;
			}

			SetModeInternal(mode, offsetPos, size);
		}

		private void SetModeInternal(Mode mode, Vector3 offsetPos, GenericEntitySize size)
		{
			this.mode = mode;

			switch (mode)
			{
				case Mode.OnEnemy:
					// Offsets are assigned as world positions, not local ones.
					onEnemyVisuals.position = offsetPos;
					break;

				case Mode.OnPlayer:
					onPlayerVisuals.position = offsetPos;
					break;

				case Mode.OnPlayerViaAbilityHotbar:
					onAbilityHotbarVisuals.position = offsetPos;
					break;

				case Mode.OnInteractable:
					onInteractableVisuals.position = offsetPos;
					break;

				case Mode.OnPickup:
					onPickupVisuals.position = offsetPos;
					break;

				// WorldPos moves no child visual.
				case Mode.WorldPos:
					break;
			}

			// After this block, exactly one mode visual is active, and it matches the stored mode.
			onGroundVisuals.gameObject.SetActive(mode == Mode.WorldPos);
			onEnemyVisuals.gameObject.SetActive(mode == Mode.OnEnemy);
			onPlayerVisuals.gameObject.SetActive(mode == Mode.OnPlayer);
			onAbilityHotbarVisuals.gameObject.SetActive(mode == Mode.OnPlayerViaAbilityHotbar);
			onInteractableVisuals.gameObject.SetActive(mode == Mode.OnInteractable);
			onPickupVisuals.gameObject.SetActive(mode == Mode.OnPickup);
			ringVisuals.gameObject.SetActive(true);

			// Size selection runs last through the virtual SetGenericFxSize, so an override in a
			// derived class applies here too.
			SetGenericFxSize(size);
		}

		
		//  !!! Do not use, internal API
		public void PlayNotification(EntityHandle sourceEntity, PartySystem.State.IReadonly partySystemRo, LocalizationSystem.State.IReadonly localizationRo, UnitCombatDB.IReadonly unitCombatDbRo, AppViewersDB viewers, string message = null)
		{
			// Only hotbar and interactable pings notify, and only while a viewer fx state
			// controller is bound, because its root position is sent with the text.
			if ((mode == Mode.OnPlayerViaAbilityHotbar || mode == Mode.OnInteractable) && !BoundViewerFxStateController.IsNullOrDestroyed())
			{
				// If no party member matches the source entity, the name stays empty and the
				// message is still sent.
				var name = string.Empty;

				//find name of player that triggered this ping
				foreach (var members in partySystemRo.Members)
				{
					var entityHandleForUnit = unitCombatDbRo.GetEntityHandleByPlayerIdCharacterId(members.playerId, members.characterId);

					// Invalid handles are skipped so an unresolved member never matches. The first
					// matching member supplies the name.
					if (entityHandleForUnit.IsValid && entityHandleForUnit == sourceEntity)
					{
						name = members.characterDisplayName;
						break;
					}
				}

				// Nothing is sent when no combat notification viewers are registered.
				if (viewers.TryGetViewers<IDataViewerCombatNotification>(out IList<IDataViewerCombatNotification> viewerList))
				{
					// The text is localized once and reused for every viewer. A null message
					// becomes an empty ability name.
					var formattedText = localizationRo.Localize(MsgLocKey.PlayerPings.GetKey(), (MsgLocArg.PlayerName.GetArgName(), name), (MsgLocArg.AbilityName.GetArgName(), message ?? ""));
                    foreach (var viewer in viewerList)
					{
						
						// Each viewer gets its own entity handle with the same position, taken
						// from the bound controller's root.
						viewer.TriggerRawNotification(viewer.EntityHandle, BoundViewerFxStateController.RootTransform.position.ToFixVec3(), formattedText);
					}
				}
				
			}
		}

		/// <summary>
		/// These overloads only forward to the base binding. None of them changes the size or the
		/// mode.
		/// </summary>
		public override void BindEntityController(WorldInteractableController iactController, FxHandle handle)
		{
			BindEntityControllerInternal(iactController, handle);
		}

		public override void BindEntityController(WorldPickupController pickupCtrl, FxHandle handle)
		{
			BindEntityControllerInternal(pickupCtrl, handle);
		}
        
		public override void BindEntityController(WorldLootController lootCtrl, FxHandle handle)
		{
			BindEntityControllerInternal(lootCtrl, handle);
		}

		/// <summary>
		/// This touches only the size roots, so calling it alone changes size without changing
		/// mode. At most one root ends up active.
		/// </summary>
		public override void SetGenericFxSize(GenericEntitySize size)
		{
			smallAssetsRoot.gameObject.SetActive(size == GenericEntitySize.Small);
			mediumAssetsRoot.gameObject.SetActive(size == GenericEntitySize.Medium);
			largeAssetsRoot.gameObject.SetActive(size == GenericEntitySize.Large);
			extraLargeAssetsRoot.gameObject.SetActive(size == GenericEntitySize.ExtraLarge);
			extraExtraLargeAssetsRoot.gameObject.SetActive(size == GenericEntitySize.ExtraExtraLarge);
		}
	}
}
