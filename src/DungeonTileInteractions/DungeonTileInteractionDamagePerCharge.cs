/*
 * Damages one clicked combat encounter at a time within the 3x3 block around the chosen tile.
 * StartInteraction stores the tile, takes the charge count from the card held by
 * DungeonTileInteractionManager, and enables the block's encounters. StopInteraction resets the
 * block once and clears the tile. Each click on a triggerable combat encounter turns the stored
 * charges into damage through ValueForCharges and sends it to the global CombatController.
 */
using UnityEngine;
using Cards;
using Cards.Tarots;
using Cards.Upgrades;
using Combat;
using DungeonTiles;
using Encounters;
using Enums;
using Events;
using Helpers;
using Managers;

// Every targetable encounter on the 3x3 block takes DamagePerCharge damage for each charge
// the cast tarot holds, computed once at cast.
//
// Also a description-value source: the damage binds as ${card_tarot_damage}.
namespace DungeonTileInteractions
{
	public class DungeonTileInteractionDamagePerCharge : DungeonTileInteraction, ITarotDescriptionValue
	{
		public const string DamageVariable = "card_tarot_damage";

		[SerializeField] private DamageTypeEnum _damageType = DamageTypeEnum.PHYSICAL;

		[SerializeField] [CardParameter("damage_per_charge", "ui_card_parameter_damage_per_charge", 1)] private int _damagePerCharge = 1;

		public int DamagePerCharge => _damagePerCharge;

		public string VariableName => DamageVariable;

		private DungeonTileController _dungeonTileController;
		private int _charges;

		/// <summary>
		/// Negative charges count as zero. For example, 4 charges at 3 per charge give 12, and -2
		/// charges give 0.
		/// </summary>
		public int ValueForCharges(int charges) => Mathf.Max(0, charges) * _damagePerCharge;

		public override void StartInteraction(DungeonTileController dungeonTileController)
		{
			_dungeonTileController = dungeonTileController;

			Card card = GlobalManager.DungeonTileInteractionManager.CardController;
			// A missing or non-tarot card counts as one charge, so the hit then deals exactly
			// DamagePerCharge.
			_charges = card != null && card.IsTarot ? card.TarotCharges : 1;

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
			return interactableObject.TryGetComponent(out EncounterControllerCombat combatController) && combatController.IsTriggerable();
		}

		public override void ActivateAction(GameObject interactableObject)
		{
			if (!interactableObject.TryGetComponent(out EncounterControllerCombat combatController) || !combatController.IsTriggerable())
				return;

			// Uses the charges captured at StartInteraction, not whatever the card holds at the
			// moment of the click.
			int damage = ValueForCharges(_charges);
			Debug.Log($"DungeonTileInteractionDamagePerCharge : {_charges} charge(s) x {_damagePerCharge} = {damage} damage to {combatController.name}");

			SpawnEventPrefab(interactableObject.transform);

			// With zero damage, the event prefab still spawns but no combat call is made.
			if (damage > 0)
				GlobalManager.CombatController.InflictDamage(combatController, new Damage(_damageType, damage, DamageEventSourceEnum.CARDS));
		}
	}
}
