/*
 * Breaks walls. While the interaction is active, every selectable side wall and internal
 * connection wall on the board is highlighted. A click on a one-square wall either opens a side
 * connection or breaks an internal wall. A side opens on its own tile and, when an
 * AssociatedAdjacentWall links a neighbour, on the neighbour's tile too, whose wall object is
 * hidden. An internal wall enables its room connection and is registered as broken together with
 * each associated wall connection. In both cases the clicked wall is then hidden and the event
 * prefab spawned.
 */
using UnityEngine;
using DungeonTiles;
using Helpers;
using Enums;

namespace DungeonTileInteractions
{
	public class DungeonTileInteractionWallHammer : DungeonTileInteraction
	{
		/// <summary>
		/// The highlight covers the whole board, and the tile passed in is not used.
		/// </summary>
		public override void StartInteraction(DungeonTileController dungeonTileController)
		{
			DungeonTileHelper.HighlightGlobalSelectableSideWalls(true);
			DungeonTileHelper.HighlightGlobalSelectableInternalConnectionWalls(true);
		}

		public override void StopInteraction()
		{
			DungeonTileHelper.HighlightGlobalSelectableSideWalls(false);
			DungeonTileHelper.HighlightGlobalSelectableInternalConnectionWalls(false);
		}

		public override bool IsInteractable(GameObject interactableObject)
		{
			if (!GameEntityHelper.IsTileElementType(interactableObject, TileElementEnum.WALL_ONE_SQUARE))
				return false;

			// An internal connection wall is accepted here without the definitive-wall check
			// below.
			if (interactableObject.TryGetComponent(out DungeonTileInternalConnection dungeonTileInternalConnection))
			{
				if (dungeonTileInternalConnection.IsInternalConnection)
					return true;
			}
			if (!interactableObject.TryGetComponent(out DungeonTileSideConnection dungeonTileSideConnection))
				return false;

			// A side wired as a definitive wall on its tile can never be opened.
			DungeonTileController wallTile = interactableObject.GetComponentInParent<DungeonTileController>();
			// Bitwise test: if the side's flag shares any bit with the tile's definitive-wall
			// mask, the wall is refused. The tile must carry a SideConnectionProcessMask at this
			// point.
			if (wallTile != null
				&& ((wallTile.GetComponent<SideConnectionProcessMask>().RelativeDefinitiveWalls & dungeonTileSideConnection.RelativeConnectionSide) != 0))
				return false; // always-wall side - do NOT treat as doorway

			if (dungeonTileSideConnection.IsSideConnection)
				return true;

			return false;
		}

		public override void ActivateAction(GameObject interactableObject)
		{
			if (!IsInteractable(interactableObject))
				return;

			// Resolve the tile controller that owns the wall.
			DungeonTileController dungeonTileController = interactableObject.GetComponentInParent<DungeonTileController>();
			if (dungeonTileController == null)
			{
				Debug.LogError($"DungeonTileInteractionWallHammer : DungeonTileController component not found in parent of {interactableObject.name}");
				return;
			}

			// A wall whose relative side can be read is handled as a side connection. Only
			// otherwise is it treated as an internal wall.
			if (DungeonTileHelper.TryGetRelativeSideConnectionFromGameObject(interactableObject, out TileConnectionsEnum tileSideConnectionEnum))
			{
				DungeonTileHelper.OpenSideConnection(dungeonTileController, tileSideConnectionEnum);
				
				if (interactableObject.TryGetComponent(out AssociatedAdjacentWall associatedAdjacentWall))
				{
					if (associatedAdjacentWall.AdjacentWall != null)
					{
						// The neighbour is opened on the adjacent wall's own relative side, not
						// the clicked side, on the tile that FindMyDungeonTile finds with 3 as its
						// argument.
						DungeonTileHelper.OpenSideConnection(
							DungeonTileHelper.FindMyDungeonTile(associatedAdjacentWall.AdjacentWall, 3),
							associatedAdjacentWall.AdjacentWall.GetComponent<DungeonTileSideConnection>().RelativeConnectionSide);
				
						associatedAdjacentWall.AdjacentWall.SetActive(false);
					}
				}
			}
			else
			{
				if (TryGetInternalConnectionFromInteractable(interactableObject, out DungeonTileInternalConnection internalConnection))
				{
					internalConnection.RoomConnection.gameObject.SetActive(true);
					dungeonTileController.RegisterBrokenInternalWall(interactableObject);

					DungeonTileInternalConnection[] associatedConnections = internalConnection.GetAssociatedWallConnections();

					// Break all associated wall connections
					foreach (DungeonTileInternalConnection adjacentConnection in associatedConnections)
					{
						// Each associated wall is hidden and registered as broken on the clicked
						// wall's tile.
						adjacentConnection.gameObject.SetActive(false);
						dungeonTileController.RegisterBrokenInternalWall(adjacentConnection.gameObject);
					}
				}
				else
				{
					Debug.LogError($"DungeonTileInteractionWallHammer : Neither side nor internal connection found in {interactableObject.name}");
					// Returning here leaves the clicked wall visible and spawns no event prefab.
					return;
				}
			}
			
			// Reached only after a side was opened or an internal wall was broken.
			interactableObject.SetActive(false);

			SpawnEventPrefab(interactableObject.transform);
		}

		private bool TryGetInternalConnectionFromInteractable(GameObject interactableObject, out DungeonTileInternalConnection tileInternalConnection)
		{
			// Logs when the component is missing, and ActivateAction then logs its own error
			// before giving up.
			if (!interactableObject.TryGetComponent(out tileInternalConnection))
			{
				Debug.LogError($"DungeonTileInteractionWallHammer : DungeonTileInternalConnection component not found in {interactableObject.name}");
				return false;
			}

			return true;
		}
	}
}
