using System.Collections.Generic;
using Dungeon;
using DungeonTiles;
using Encounters;
using Enums;
using Managers;
using UnityEngine;
using Visual.DungeonTileVisual;

namespace Helpers
{
    /// <summary>
    /// Tile queries and the temporary click targets of the dungeon tile interactions.
    /// </summary>
    public static class DungeonTileHelper
    {
        /// <summary>
        /// Interaction state of the encounters a 3x3 interaction enabled, restored when it ends.
        /// </summary>
        private static readonly Dictionary<EncounterController, bool> _temporaryEnabled = new Dictionary<EncounterController, bool>();

        /// <summary>
        /// The tile the object belongs to, looking at the object and up to maxDepth parents.
        /// </summary>
        public static DungeonTileController FindMyDungeonTile(GameObject gameObject, int maxDepth)
        {
            Transform current = gameObject == null ? null : gameObject.transform;
            for (int depth = 0; current != null && depth <= maxDepth; depth++)
            {
                if (current.TryGetComponent(out DungeonTileController tile))
                {
                    return tile;
                }
                current = current.parent;
            }
            return null;
        }

        public static void CloseRelativeSideConnection(DungeonTileController tile, TileConnectionsEnum side)
        {
            tile.CloseSide(side);
        }

        public static void OpenSideConnection(DungeonTileController tile, TileConnectionsEnum side)
        {
            tile.OpenSide(side);
        }

        /// <summary>
        /// The tile and its eight neighbours on the board; the tile alone when it is not on the board.
        /// </summary>
        public static List<DungeonTileController> Get3x3TileBlock(DungeonTileController tile)
        {
            List<DungeonTileController> block = new List<DungeonTileController>();
            DungeonBoardController board = GlobalManager.DungeonBoardController;
            if (!board.IsPlaced(tile))
            {
                block.Add(tile);
                return block;
            }
            DungeonGrid grid = board.DungeonGrid;
            for (int y = tile.Position.y - 1; y <= tile.Position.y + 1; y++)
            {
                for (int x = tile.Position.x - 1; x <= tile.Position.x + 1; x++)
                {
                    if (grid.IsValid(x, y) && grid[x, y] != null)
                    {
                        block.Add(grid[x, y]);
                    }
                }
            }
            return block;
        }

        public static void TemporaryEnableEncounters3x3(DungeonTileController tile)
        {
            foreach (DungeonTileController blockTile in Get3x3TileBlock(tile))
            {
                foreach (EncounterController encounter in blockTile.GetEncounterControllers())
                {
                    if (encounter.Terminated)
                    {
                        continue;
                    }
                    if (!_temporaryEnabled.ContainsKey(encounter))
                    {
                        _temporaryEnabled[encounter] = encounter.InteractionEnabled;
                    }
                    encounter.EnableInteraction();
                }
            }
        }

        public static void ResetTemporaryEncounterInteraction3x3(DungeonTileController tile)
        {
            foreach (KeyValuePair<EncounterController, bool> pair in _temporaryEnabled)
            {
                // An encounter the interaction ended (a disarmed trap) takes no click any more either.
                if (pair.Key != null && (!pair.Value || pair.Key.Terminated))
                {
                    pair.Key.DisableInteraction();
                }
            }
            _temporaryEnabled.Clear();
        }

        public static bool AnyLiveTrapIn3x3(DungeonTileController tile)
        {
            foreach (DungeonTileController blockTile in Get3x3TileBlock(tile))
            {
                foreach (EncounterController encounter in blockTile.GetEncounterControllers())
                {
                    if (encounter is EncounterControllerTrap trap && IsLiveTrap(trap))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// A trap that can still fire.
        /// </summary>
        public static bool IsLiveTrap(EncounterControllerTrap trap)
        {
            return trap.IsTriggerable();
        }

        /// <summary>
        /// Shows (and makes clickable) the open-connection pieces of the tile's open side slots, or hides them all.
        /// </summary>
        public static void EnableOpenConnectionPlaceholders(DungeonTileController tile, bool enabled)
        {
            foreach (DungeonTileSideConnection connection in tile.GetComponentsInChildren<DungeonTileSideConnection>(true))
            {
                if (!GameEntityHelper.IsTileElementType(connection.gameObject, TileElementEnum.OPEN_CONNECTION)
                    || connection.GetComponentInParent<EncounterController>(true) != null)
                {
                    continue;
                }
                bool open = connection.IsSideConnection && (tile.OpenConnections & connection.RelativeConnectionSide) != 0;
                bool shown = enabled && open && IsCurrentPiece(connection.gameObject);
                connection.gameObject.SetActive(shown);
                SetClickTarget(connection.gameObject, shown);
            }
        }

        public static bool TryGetRelativeSideConnectionFromGameObject(GameObject gameObject, out TileConnectionsEnum side)
        {
            side = TileConnectionsEnum.NONE;
            if (!gameObject.TryGetComponent(out DungeonTileSideConnection connection))
            {
                return false;
            }
            if (!connection.IsSideConnection)
            {
                connection.EvaluateSideConnection();
            }
            side = connection.RelativeConnectionSide;
            return connection.IsSideConnection;
        }

        /// <summary>
        /// Makes the standing side walls of every placed tile clickable (or not), definitive walls apart.
        /// </summary>
        public static void HighlightGlobalSelectableSideWalls(bool highlight)
        {
            foreach (DungeonTileController tile in GlobalManager.DungeonBoardController.GetPlacedTiles())
            {
                TileConnectionsEnum definitive = tile.GetComponent<SideConnectionProcessMask>().RelativeDefinitiveWalls;
                foreach (DungeonTileSideConnection connection in tile.GetComponentsInChildren<DungeonTileSideConnection>(false))
                {
                    if (!GameEntityHelper.IsTileElementType(connection.gameObject, TileElementEnum.WALL_ONE_SQUARE)
                        || !connection.IsSideConnection || (definitive & connection.RelativeConnectionSide) != 0)
                    {
                        continue;
                    }
                    SetClickTarget(connection.gameObject, highlight);
                }
            }
        }

        /// <summary>
        /// Makes the standing internal walls of every placed tile clickable (or not).
        /// </summary>
        public static void HighlightGlobalSelectableInternalConnectionWalls(bool highlight)
        {
            foreach (DungeonTileController tile in GlobalManager.DungeonBoardController.GetPlacedTiles())
            {
                foreach (DungeonTileInternalConnection connection in tile.GetComponentsInChildren<DungeonTileInternalConnection>(false))
                {
                    if (connection.IsInternalConnection)
                    {
                        SetClickTarget(connection.gameObject, highlight);
                    }
                }
            }
        }

        /// <summary>
        /// Gives a board piece a click target (an InteractionController of the ENCOUNTER category) or takes it away.
        /// </summary>
        public static void SetClickTarget(GameObject gameObject, bool enabled)
        {
            Interaction.InteractionController interactionController = gameObject.GetComponent<Interaction.InteractionController>();
            if (enabled && interactionController == null)
            {
                gameObject.AddComponent<Interaction.InteractionController>().SetCategory(InteractionCategoryEnum.ENCOUNTER);
            }
            else if (!enabled && interactionController != null)
            {
                Object.Destroy(interactionController);
            }
        }

        /// <summary>
        /// False for a placeholder the tileset already replaced (kept hidden until it is destroyed).
        /// </summary>
        private static bool IsCurrentPiece(GameObject piece)
        {
            Transform parent = piece.transform.parent;
            if (parent == null)
            {
                return true;
            }
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform sibling = parent.GetChild(i);
                if (sibling != piece.transform && sibling.name == piece.name && sibling.GetSiblingIndex() > piece.transform.GetSiblingIndex()
                    && sibling.TryGetComponent(out DungeonTileElementType _))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
