/*
 * A tile qualifies only when a live trap sits on that tile itself. After StartInteraction,
 * however, any live trap in the 3x3 block can be clicked. A click builds a one-off BuffSetupData
 * with the jam duration and gives it to the trap's BuffManager. It then destroys the setup object
 * and raises OnTrapJammed with the card, the trap's entity id, its damage and the duration.
 * StopInteraction resets the block from the stored centre tile.
 */
using System.Collections.Generic;
using UnityEngine;
using Buffs;
using Buffs.BuffBehaviours;
using Cards;
using Cards.Upgrades;
using DungeonTiles;
using Encounters;
using Enums;
using Events;
using Helpers;

// Targets any live trap on the block and applies a Jam buff for the given duration,
// stamped with the cast card, then reports the jam.
namespace DungeonTileInteractions
{
	public class DungeonTileInteractionJamTrap : DungeonTileInteraction
	{
		/// <summary>
		/// Passed to BuffSetupData.CreateRuntime for every jam buff this interaction creates.
		/// </summary>
		public const string JamTargetUniqueTag = "jam";

		[SerializeField] private BuffBehaviour _buffBehaviour;

		[SerializeField] [CardParameter("duration", "ui_card_parameter_duration")] private int _duration = 3;

		public int Duration => _duration;

		private DungeonTileController _dungeonTileController;

		// A tile is accepted when it carries a live trap of its own.
		public override bool AcceptsTile(DungeonTileController dungeonTileController)
		{
			if (dungeonTileController == null)
				return false;

			foreach (EncounterController encounter in dungeonTileController.GetEncounterControllers())
			{
				if (IsLiveTrap(encounter))
					return true;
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
			return interactableObject.TryGetComponent(out EncounterControllerTrap trapController) && IsLiveTrap(trapController);
		}

		public override void ActivateAction(GameObject interactableObject)
		{
			if (!interactableObject.TryGetComponent(out EncounterControllerTrap trapController) || !IsLiveTrap(trapController))
				return;

			BuffManager buffManager = trapController.GetComponent<BuffManager>();
			if (buffManager == null)
			{
				Debug.LogError($"DungeonTileInteractionJamTrap : trap '{trapController.name}' has no BuffManager - EncounterTrap.prefab must carry one");
				return;
			}

			// Read before the buff is added, so the event reports the trap's damage as it was at
			// the moment of jamming.
			int trapDamage = trapController.TrapDamage;
			// The duration is at least 1, so a configured 0 or -2 becomes 1.
			int jamDuration = Mathf.Max(1, _duration);

			SpawnEventPrefab(interactableObject.transform);

			CardId sourceCardId = TryGetComponent(out CardDefinition cardDefinition) ? cardDefinition.CardId : CardId.NONE;
			BuffSetupData runtimeSetup = BuffSetupData.CreateRuntime(jamDuration, 0, "", JamTargetUniqueTag, 0);

			buffManager.AddBuff(_buffBehaviour, runtimeSetup, sourceCardId);
			// The runtime setup is created for each click and destroyed right after AddBuff, so
			// repeated casts don't pile up setup objects.
			Object.Destroy(runtimeSetup.gameObject);

			// A trap with no game entity reports an empty target id instead of failing.
			string targetId = trapController.EncounterGameEntity != null ? trapController.EncounterGameEntity.ID.ToString() : string.Empty;
			GameEventDispatcher.InvokeOnTrapJammed(new TrapJammedEvent(sourceCardId, targetId, trapDamage, jamDuration));
		}

		private static bool IsLiveTrap(EncounterController encounterController)
		{
			// Shared by AcceptsTile and IsInteractable: a trap encounter counts only while it
			// reports itself triggerable.
			return encounterController is EncounterControllerTrap && encounterController.IsTriggerable();
		}
	}
}
