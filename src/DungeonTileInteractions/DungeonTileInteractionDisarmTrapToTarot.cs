using UnityEngine;
using Cards.Tarots;
using DungeonTiles;
using Encounters;
using Enums;
using Helpers;

// Disarms any live trap on the 3x3 block and adds its damage as charges to the configured
// tarot in hand.
namespace DungeonTileInteractions
{
	public class DungeonTileInteractionDisarmTrapToTarot : DungeonTileInteraction, ITarotProducer
	{
		// Inspector-configurable: the tarot that receives the charges.
		[SerializeField] private CardId _tarot = CardId.SAGITTA;

		private DungeonTileController _dungeonTileController;

		public CardId Tarot => _tarot;

		/// <summary>
		/// Same field as Tarot, exposed for ITarotProducer.
		/// </summary>
		public CardId ProducedTarot => _tarot;

		// Live traps on the 3x3 block around the tile.
		public override bool AcceptsTile(DungeonTileController dungeonTileController)
			=> DungeonTileHelper.AnyLiveTrapIn3x3(dungeonTileController);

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
			return interactableObject.TryGetComponent(out EncounterControllerTrap trapController) && DungeonTileHelper.IsLiveTrap(trapController);
		}

		public override void ActivateAction(GameObject interactableObject)
		{
			// Only a trap that is still live when clicked is disarmed.
			if (!interactableObject.TryGetComponent(out EncounterControllerTrap trapController) || !DungeonTileHelper.IsLiveTrap(trapController))
				return;

			// The damage is the payment: read it before the removal clears anything.
			int damage = trapController.TrapDamage;

			SpawnEventPrefab(interactableObject.transform);

			// A failed disarm stops here after the event prefab has spawned: no tarot and no
			// charges.
			if (!trapController.Disarm())
				return;

			// Charges equal the damage read before Disarm, so a 4-damage trap gives 4 charges.
			TarotCreationResult result = TarotOperations.CreateInHand(_tarot, damage);
			Debug.Log($"DungeonTileInteractionDisarmTrapToTarot : trap '{trapController.name}' disarmed, {damage} charge(s) to {_tarot}: {result}");
		}

		private void OnValidate()
		{
			// Only a warning; a NONE tarot is not blocked here.
			if (_tarot == CardId.NONE)
				Debug.LogWarning("DungeonTileInteractionDisarmTrapToTarot on '" + name + "' names no tarot: a disarm would give charges to nothing.", this);
		}
	}
}
