/*
 * Lets a spell put the configured buff on a combat encounter in the 3x3 block around a chosen
 * tile. If no target requirement is set, every tile is accepted. Otherwise a tile is accepted only
 * when some combat encounter in its block passes IsValidTarget. StartInteraction records the
 * centre tile and temporarily enables encounters across the block, and StopInteraction resets that
 * block. A click is checked again through IsInteractable before BuffManager.AddBuff runs with the
 * serialized setup data.
 */
using System.Collections.Generic;
using UnityEngine;
using Buffs;
using Buffs.BuffBehaviours;
using Cards;
using DungeonTiles;
using Encounters;
using Enums;
using Helpers;

namespace DungeonTileInteractions
{
	public class DungeonTileInteractionApplyBuff : DungeonTileInteraction
	{
		[SerializeField] private BuffBehaviour _buffBehaviour;

		[SerializeField] protected BuffSetupData _buffSetupData;

		// Optional gates on which combat encounters may be clicked, on top of the base
		// "living combat encounter" rule.
		[Tooltip("The target must carry a live buff with any of these properties. NONE = no requirement.")]
		[SerializeField] private BuffPropertiesEnum _requiredTargetProperties = BuffPropertiesEnum.NONE;

		[Tooltip("Refuse a target already carrying a live buff from this interaction's buff prefab (no second Hex).")]
		[SerializeField] private bool _refuseTargetAlreadyCarryingBuff = false;

		/// <summary>
		/// Centre tile stored by StartInteraction, so that StopInteraction resets the same 3x3
		/// block it enabled. Null means no interaction is running, which makes a second
		/// StopInteraction do nothing.
		/// </summary>
		private DungeonTileController _dungeonTileController;

		/// <summary>
		/// When this is false, AcceptsTile returns true even for a null tile, and IsValidTarget
		/// only rejects terminated or null encounters.
		/// </summary>
		private bool HasTargetRequirements => _requiredTargetProperties != BuffPropertiesEnum.NONE || _refuseTargetAlreadyCarryingBuff;

		public override bool AcceptsTile(DungeonTileController dungeonTileController)
		{
			if (!HasTargetRequirements)
				return true;

			if (dungeonTileController == null)
				return false;

			// Returns at the first combat encounter in the block that passes the rules. Encounters
			// of other types are skipped.
			foreach (DungeonTileController tile in DungeonTileHelper.Get3x3TileBlock(dungeonTileController))
			{
				foreach (EncounterController encounter in tile.GetEncounterControllers())
				{
					if (encounter is EncounterControllerCombat combat && IsValidTarget(combat))
						return true;
				}
			}

			return false;
		}

		public override void StartInteraction(DungeonTileController dungeonTileController)
		{
			_dungeonTileController = dungeonTileController;
			DungeonTileHelper.TemporaryEnableEncounters3x3(dungeonTileController);
		}

		public override void StopInteraction()
		{
			if (_dungeonTileController == null)
				return;

			DungeonTileHelper.ResetTemporaryEncounterInteraction3x3(_dungeonTileController);
			_dungeonTileController = null;
		}

		public override bool IsInteractable(GameObject interactableObject)
		{
			return interactableObject.TryGetComponent(out EncounterControllerCombat combatController) && IsValidTarget(combatController);
		}

		// A legal target: a living combat encounter - and, once HasTargetRequirements, one
		// matching the conditional rules above.
		private bool IsValidTarget(EncounterControllerCombat encounterController)
		{
			// A terminated encounter is refused even when no requirement is configured.
			if (encounterController == null || encounterController.Terminated)
				return false;

			if (!HasTargetRequirements)
				return true;

			// Once a requirement is set, an encounter whose death is pending, or one without a
			// BuffManager, is refused before any buff lookup.
			if (encounterController.DeathPending || !encounterController.TryGetComponent(out BuffManager buffManager))
				return false;

			if (_requiredTargetProperties != BuffPropertiesEnum.NONE && !buffManager.HasLiveBuffWithProperties(_requiredTargetProperties))
				return false;

			// For example, if the target already has an active buff from this same BuffBehaviour,
			// it is refused.
			if (_refuseTargetAlreadyCarryingBuff && buffManager.HasActiveBuffFrom(_buffBehaviour))
				return false;

			return true;
		}

		public override void ActivateAction(GameObject interactableObject)
		{
			// The full target check runs again at click time, so clicking an object that fails it
			// has no effect.
			if (!IsInteractable(interactableObject))
				return;

			if (!interactableObject.TryGetComponent(out EncounterControllerCombat combatController))
				return;

			SpawnEventPrefab(interactableObject.transform);

			// The buff's source is the spell's card, if any.
			CardId sourceCardId = TryGetComponent(out CardDefinition cardDefinition) ? cardDefinition.CardId : CardId.NONE;
			combatController.GetComponent<BuffManager>().AddBuff(_buffBehaviour, _buffSetupData, sourceCardId);
		}
	}
}
