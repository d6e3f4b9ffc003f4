/*
 * Places a door encounter on an open side connection of a tile. StartInteraction shows the
 * open-connection placeholders of the chosen tile, and StopInteraction hides them for the tile it
 * stored, then clears it. A click on a valid placeholder closes that side with a door in the
 * tile's room and hides the placeholder. It then spawns a door from the fixed spawner for the
 * current dungeon level and places, parents and registers that door.
 */
using UnityEngine;
using Encounters;
using Encounters.SpawnLogics;
using DungeonTiles;
using Helpers;
using Managers;
using Enums;

namespace DungeonTileInteractions
{
	public class DungeonTileInteractionSummonDoor : DungeonTileInteraction
	{
		[SerializeField] private EncounterSpawnerFixed _doorEncounterSpawner;

		private DungeonTileController _dungeonTileController;

		public override void StartInteraction(DungeonTileController dungeonTileController)
		{
			_dungeonTileController = dungeonTileController;

			DungeonTileHelper.EnableOpenConnectionPlaceholders(_dungeonTileController, true);
		}

		public override void StopInteraction()
		{
			DungeonTileHelper.EnableOpenConnectionPlaceholders(_dungeonTileController, false);
			_dungeonTileController = null;
		}

		public override bool IsInteractable(GameObject interactableObject)
		{
			// Only open-connection tile elements that carry a DungeonTileSideConnection can be
			// clicked. Any other object is refused.
			if (!GameEntityHelper.IsTileElementType(interactableObject, TileElementEnum.OPEN_CONNECTION))
				return false;

			if (!interactableObject.TryGetComponent(out DungeonTileSideConnection dungeonTileSideConnection))
				return false;

			// Only side connections take a door.
			if (!dungeonTileSideConnection.IsSideConnection)
				return false;

			return true;
		}

		public override void ActivateAction(GameObject interactableObject)
		{
			if (!IsInteractable(interactableObject))
				return;

			if (!DungeonTileHelper.TryGetRelativeSideConnectionFromGameObject(interactableObject, out TileConnectionsEnum tileSideConnectionEnum))
			{
				Debug.LogError($"DUNGEON TILE INTERACTION SUMMON DOOR : Unable to get connection from interactable {interactableObject.name}");
				return;
			}

			DungeonTileController dungeonTileController = interactableObject.GetComponentInParent<DungeonTileController>();
			if (dungeonTileController == null)
			{
				Debug.LogError($"DUNGEON TILE INTERACTION SUMMON DOOR : DungeonTileController component not found in parent of {interactableObject.name}");
				return;
			}

			// The side is closed first, because the room this returns is the one the door is
			// spawned for and parented to.
			DungeonTileRoom dungeonTileRoom = dungeonTileController.CloseConnectionByDoor(tileSideConnectionEnum);
			interactableObject.SetActive(false);

			EncounterDefinition doorEncounterDefinition = _doorEncounterSpawner.SelectEncounterDefinition(GlobalManager.GameContext.DungeonLevel);
			// The room's GameObject becomes the definition's spawner object before SpawnEncounter
			// runs.
			doorEncounterDefinition.SetEncounterSpawnerObject(dungeonTileRoom.gameObject);

			EncounterController doorController = EncounterSpawner.SpawnEncounter(doorEncounterDefinition);
			doorController.EnableInteraction();
			// The door sits half a unit below the placeholder and is turned 90 degrees about Y
			// relative to the placeholder's rotation.
			doorController.transform.position = interactableObject.transform.position - new Vector3(0, 0.5f, 0);
			doorController.transform.rotation = interactableObject.transform.rotation * Quaternion.Euler(0, 90, 0);
			doorController.SetParentDungeonTileRoom(dungeonTileRoom);

			// Only an EncounterControllerDoor is registered with the tile. Any other spawned
			// encounter stays placed but unregistered.
			if (doorController is EncounterControllerDoor door)
			{
				dungeonTileController.RegisterDoor(door);
			}

			if (doorController.TryGetComponent(out DungeonTileSideConnection doorSideConnection))
			{
				// The door is told which side it stands on. If the component is missing, only a
				// warning is logged and the door keeps its place.
				doorSideConnection.SetConnectionSide(tileSideConnectionEnum);
			}
			else
			{
				Debug.LogWarning("Door encounter is missing DungeonTileSideConnection component");
			}

			SpawnEventPrefab(interactableObject.transform);
		}
	}
}
