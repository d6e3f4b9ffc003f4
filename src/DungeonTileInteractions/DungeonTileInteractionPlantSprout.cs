using System.Collections.Generic;
using UnityEngine;
using Cards;
using Cards.Upgrades;
using Dungeon;
using DungeonTiles;
using Encounters;
using Encounters.SpawnLogics;
using Enums;
using Helpers;
using Managers;
using Sound;
using Sprouts;

// Plants a Sprout of this card on a chosen spot of the Dungeon board. The spell highlights the
// free spots of the 3x3 block around the targeted tile: spots on explored tiles show a disabled
// selector (unless the effect fires every round), while unexplored tiles stay selectable.
//
// Every free spot in the block gets both a selector and a ghost model. Ghosts on blocked spots
// use the blocked material (if set) and are scaled smaller. All ghosts disappear with the
// interaction. Click a selectable spot to plant there.
namespace DungeonTileInteractions
{
	public class DungeonTileInteractionPlantSprout : DungeonTileInteraction
	{
		[SerializeField] private GameObject _sproutEncounterControllerPrefab;

		[SerializeField] private GameObject _sproutEntityPrefab;

		[SerializeField] private Material _ghostMaterial;

		// Ghost material for spots that are not selectable; falls back to the shared ghost
		// material when unset.
		[SerializeField] private Material _blockedGhostMaterial;

		// Scale factor (0.1-1) applied to ghosts on spots that are not selectable.
		[SerializeField] [Range(0.1f, 1f)] private float _blockedGhostScale = 0.7f;

		/// <summary>
		/// The same stage cap is used for the ghost previews and for the planted sprout.
		/// </summary>
		[SerializeField] [CardParameter("max_stage", "ui_card_parameter_max_stage", 1)] private int _maxStage = 3;

		[SerializeField] private SoundCue _plantCue = new SoundCue();

		/// <summary>
		/// Selectors turned on by this interaction. Clicks only count on these spots, and
		/// HideShownSpots turns them back off.
		/// </summary>
		private readonly List<SproutSpot> _shownSpots = new List<SproutSpot>();

		private readonly List<GameObject> _ghosts = new List<GameObject>();

		public int MaxStage => _maxStage;

		public override bool AcceptsTile(DungeonTileController dungeonTileController)
		{
			// The tile must be the one the grid holds at its position, and the block needs at
			// least one selectable free spot.
			if (!IsPlacedTile(dungeonTileController))
				return false;

			foreach (SproutSpot spot in FreeSpots(dungeonTileController))
			{
				if (IsSelectable(spot))
					return true;
			}

			return false;
		}

		public override void StartInteraction(DungeonTileController dungeonTileController)
		{
			// Cleared first so a second Start without a Stop leaves no old selectors or ghosts
			// behind.
			HideShownSpots();

			// An unplaced tile shows nothing.
			if (!IsPlacedTile(dungeonTileController))
				return;

			foreach (SproutSpot spot in FreeSpots(dungeonTileController))
			{
				bool interactable = IsSelectable(spot);
				spot.ShowSelector(true, interactable);
				_shownSpots.Add(spot);

				// Selectable spots, and every spot when no blocked material is set, use
				// _ghostMaterial.
				Material ghostMaterial = interactable || _blockedGhostMaterial == null ? _ghostMaterial : _blockedGhostMaterial;
				GameObject ghost = SproutGhost.Create(spot.GhostAnchor, _sproutEntityPrefab, _maxStage, ghostMaterial);
				// Only ghosts that were actually created are tracked and reported to their spot.
				if (ghost != null)
				{
					// Multiplies the spawned scale: at 0.7 a scale of 1 becomes 0.7.
					if (!interactable)
						ghost.transform.localScale *= _blockedGhostScale;
					_ghosts.Add(ghost);
					spot.OnGhostChanged();
				}
			}
		}

		public override void StopInteraction()
		{
			HideShownSpots();
		}

		public override bool IsInteractable(GameObject interactableObject)
		{
			// The spot must have been shown by this interaction, and must still be selectable and
			// unoccupied when clicked.
			return SproutSpot.TryGetFromSelector(interactableObject, out SproutSpot spot)
					&& _shownSpots.Contains(spot)
					&& spot.Selectable
					&& !spot.IsOccupied;
		}

		public override void ActivateAction(GameObject interactableObject)
		{
			if (!IsInteractable(interactableObject) || !SproutSpot.TryGetFromSelector(interactableObject, out SproutSpot spot))
				return;

			DungeonTileRoom room = spot.Room;

			// Checked before anything is spawned, so a missing prefab leaves the room untouched.
			if (_sproutEncounterControllerPrefab == null || _sproutEntityPrefab == null)
			{
				Debug.LogError($"DUNGEON TILE INTERACTION PLANT SPROUT : {name} has no Sprout encounter or entity prefab");
				return;
			}

			// A throwaway definition carrying the clicked spot: the shared SpawnEncounter path
			// instantiates it and appends the controller to the room.
			EncounterDefinition definition = EncounterDefinition.CreateTransient(
					room.name + " (Sprout Encounter Definition)",
					_sproutEncounterControllerPrefab,
					_sproutEntityPrefab,
					spot.gameObject,
					1);

			EncounterController controller = room.SpawnEncounter(definition);
			// A controller of the wrong type is removed from the room's list and destroyed, so the
			// room never keeps a non-sprout encounter.
			if (!(controller is EncounterControllerSprout sprout))
			{
				Debug.LogError($"DUNGEON TILE INTERACTION PLANT SPROUT : {_sproutEncounterControllerPrefab.name} is not a Sprout encounter");
				if (controller != null)
				{
					room.EncounterControllerList.Remove(controller);
					Destroy(controller.gameObject);
				}
				return;
			}

			sprout.Deploy();
			CardId sourceCardId = TryGetComponent(out CardDefinition cardDefinition) ? cardDefinition.CardId : CardId.NONE;
			sprout.Plant(sourceCardId, _maxStage, GlobalManager.GameContext.GameTurnNumber);
			SoundPlayer.Play(_plantCue, this);

			SpawnEventPrefab(spot.transform);
		}

		private bool IsSelectable(SproutSpot spot)
		{
			// EVERY_ROUND re-plants on all free spots, including explored tiles.
			return spot.Room != null && (!spot.Room.Explored || FiresEveryRound);
		}

		// The effect's firing mode, if this spell carries one - overrides the explored
		// restriction above.
		private bool FiresEveryRound
		{
			get
			{
				SproutEffect effect;
				// Looked up on every read; nothing is cached.
				return TryGetComponent(out effect) && effect.FiringMode == SproutFiringMode.EVERY_ROUND;
			}
		}

		private void HideShownSpots()
		{
			foreach (SproutSpot spot in _shownSpots)
			{
				if (spot != null)
					spot.ShowSelector(false, true);
			}
			_shownSpots.Clear();

			foreach (GameObject ghost in _ghosts)
			{
				if (ghost == null)
					continue;

				// Destroy only takes effect at the end of the frame, so the ghost is detached
				// first and leaves the spot's hierarchy at once.
				ghost.transform.SetParent(null, false);
				Destroy(ghost);
			}
			_ghosts.Clear();
		}

		private static bool IsPlacedTile(DungeonTileController tile)
		{
			DungeonBoardController dungeonBoardController = GlobalManager.DungeonBoardController;
			// Rejects external walls, positions outside the grid, and any tile that is not the one
			// the grid holds there.
			return tile != null && dungeonBoardController != null && !tile.IsExternalWall
					&& dungeonBoardController.DungeonGrid.PositionIsValid(tile.Position)
					&& dungeonBoardController.DungeonGrid[tile.Position] == tile;
		}

		private static IEnumerable<SproutSpot> FreeSpots(DungeonTileController centerTile)
		{
			// Lazy and recomputed on each enumeration. It skips null and external-wall tiles,
			// spots with no room, and occupied spots.
			foreach (DungeonTileController tile in DungeonTileHelper.Get3x3TileBlock(centerTile))
			{
				if (tile == null || tile.IsExternalWall)
					continue;

				// true includes spots on inactive children.
				foreach (SproutSpot spot in tile.GetComponentsInChildren<SproutSpot>(true))
				{
					if (spot.Room == null || spot.IsOccupied)
						continue;

					yield return spot;
				}
			}
		}
	}
}
