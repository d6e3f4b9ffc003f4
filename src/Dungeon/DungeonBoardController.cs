/*
 * Builds and runs the dungeon board. Prepare makes a grid, three child roots and one hidden
 * drop-target cell per slot; tiles are then built, finished with the tileset and placed into the
 * grid. Each placement links facing walls, refreshes which cells show and raises a placed event. A
 * placement from a card then starts an exploration: reachability spreads breadth-first from rooms
 * already reachable, and each newly reached room is explored and its encounters triggered until
 * one blocks. Clicks go to the running tile interaction or to an encounter. The _generation
 * counter, raised by ShutDown and ShiftBoard, lets an exploration notice that its board changed
 * under it and stop.
 */
using System.Collections.Generic;
using Dungeon.Connectivity;
using DungeonTileInteractions;
using DungeonTiles;
using Encounters;
using Enums;
using Events;
using Game.Save;
using Helpers;
using Managers;
using UnityEngine;
using Visual.DungeonTileVisual;

namespace Dungeon
{
    /// <summary>
    /// The dungeon board: builds the tiles (for the board and for tile cards), places them on the grid, explores
    /// the rooms the placed tiles make reachable, and routes clicks on board objects to encounters or to the
    /// running tile interaction.
    /// </summary>
    public class DungeonBoardController : MonoBehaviour
    {
        /// <summary>
        /// Builds every tile; Prepare sets its tileset before any tile is built, so a tile always
        /// takes the current board's tileset.
        /// </summary>
        [SerializeField] private DungeonTileBuilder _dungeonTileBuilder;

        /// <summary>
        /// Null until Initialize or InitializeFromSnapshot and again after ShutDown; most members
        /// below dereference it, so they need a prepared board.
        /// </summary>
        private DungeonGrid _dungeonGrid;
        private Transform _cellsRoot;
        private Transform _tilesRoot;
        /// <summary>
        /// Parent of the tiles built for cards; Place reparents a tile to _tilesRoot, so a card
        /// tile moves between the two roots when played.
        /// </summary>
        private Transform _cardTilesRoot;
        /// <summary>
        /// Indexed [x, y] like the grid; RefreshCells shows or hides each entry.
        /// </summary>
        private GameObject[,] _cells;
        /// <summary>
        /// Reverse lookup from a cell object to its slot, used by TryGetCell; ShutDown clears it
        /// and Prepare fills it again.
        /// </summary>
        private readonly Dictionary<GameObject, GridPosition> _cellByObject = new Dictionary<GameObject, GridPosition>();
        /// <summary>
        /// Tiles with at least one explored room; ExploreRoom uses the result of Add so the
        /// explored-tiles metric counts each tile once.
        /// </summary>
        private readonly HashSet<DungeonTileController> _exploredTiles = new HashSet<DungeonTileController>();
        /// <summary>
        /// Kept for ShiftBoard, which places TilePositionings[1] (the exit) again.
        /// </summary>
        private DungeonDefinition _dungeonDefinition;
        /// <summary>
        /// RunExploration and CanPlaceTile do nothing while this is false; it turns true only once
        /// every build-time tile is placed.
        /// </summary>
        private bool _initialized;
        /// <summary>Counts the boards built, so an exploration stops when its board is shut down under it.</summary>
        private int _generation;
        /// <summary>
        /// Re-entry guard: a RunExploration call made while one is running (from a click or a
        /// resume inside an encounter) returns at once instead of nesting.
        /// </summary>
        private bool _exploring;
        /// <summary>
        /// While set, HandleClick does not resume exploration; only ContinueExploration or a later
        /// run that finds nothing new clears it.
        /// </summary>
        private bool _explorationBlocked;
        /// <summary>
        /// Holds a pending end of the card turn across a blocked exploration, so the run that
        /// finally finishes raises the end event.
        /// </summary>
        private bool _explorationEndsTurn;

        public DungeonGrid DungeonGrid => _dungeonGrid;

        /// <summary>True while an encounter stopped the exploration; ContinueExploration resumes it.</summary>
        public bool IsExplorationBlocked => _explorationBlocked;

        //=============================================================
        // Build and shut down
        //=============================================================
        public void Initialize(DungeonDefinition dungeonDefinition)
        {
            // Prepare shuts down any previous board first, so Initialize can be called again on a
            // live board.
            Prepare(dungeonDefinition.SizeX, dungeonDefinition.SizeY, dungeonDefinition.Tileset);
            _dungeonDefinition = dungeonDefinition;

            // The first positioning is the start tile (DungeonBuilder adds it first); its rooms
            // are the only rooms seeded reachable, and every later reachability spreads from them.
            bool start = true;
            foreach (DungeonTilePositioning positioning in dungeonDefinition.TilePositionings)
            {
                DungeonTileController tile = PlacePositioning(positioning);
                if (start)
                {
                    foreach (DungeonTileRoom room in tile.GetRoomArray())
                    {
                        room.SetReachable(true);
                    }
                    start = false;
                }
            }
            // Set before RunExploration, which would return at once while it is false.
            _initialized = true;
            RefreshCells();
            Debug.Log("DUNGEON BOARD : Board " + _dungeonGrid.Width + "x" + _dungeonGrid.Height + " ready");
            // false: building the board explores from the start tile without ending a card turn.
            RunExploration(false);
        }

        public void InitializeFromSnapshot(BoardSnapshot boardSnapshot)
        {
            // The source's definition gives the tileset, and the exit tile an infinite dungeon places again on a shift.
            DungeonDefinition dungeonDefinition = GlobalManager.DungeonBuilder.Build(GlobalManager.GameManager.CurrentGameSetupData.DungeonSource);
            // The grid size comes from the snapshot, not from the rebuilt definition; reachable
            // and explored flags come back with the tiles, so no exploration is run here.
            Prepare(boardSnapshot.GridSizeX, boardSnapshot.GridSizeY, dungeonDefinition.Tileset);
            _dungeonDefinition = dungeonDefinition;

            List<DungeonTileController> restored = new List<DungeonTileController>();
            foreach (TileSnapshot tileSnapshot in boardSnapshot.Tiles)
            {
                GlobalManager.RunContentRegistry.TryGet(tileSnapshot.TilePrefabKey, out GameObject prefab);
                // Restored tiles are built straight under _tilesRoot; Place below reparents to the
                // same root, keeping their snapshot order.
                DungeonTileController tile = _dungeonTileBuilder.BuildDungeonTileForRestore(prefab, _tilesRoot, tileSnapshot);
                FinishTile(tile, prefab);
                // Absent presences are applied before Place deploys the tile.
                tile.ApplyAbsentPresences(tileSnapshot.AbsentPresences);
                // onBuild true, so the placed event marks a rebuilt board rather than a played
                // card.
                Place(tile, new GridPosition(tileSnapshot.X, tileSnapshot.Y), (TileRotationEnum)tileSnapshot.Rotation, true);
                restored.Add(tile);
            }
            // A second pass after every tile is placed, so each tile already has its neighbours
            // and both-way wall links when its encounter snapshots are reapplied.
            foreach (DungeonTileController tile in restored)
            {
                tile.ReapplyEncounterSnapshots();
                foreach (DungeonTileRoom room in tile.GetRoomArray())
                {
                    // A tile counts as explored when any room of it is; the set ignores repeated
                    // Adds from a tile's other rooms.
                    if (room.Explored)
                    {
                        _exploredTiles.Add(tile);
                    }
                }
            }
            _initialized = true;
            RefreshCells();
            Debug.Log("DUNGEON BOARD : Board restored with " + restored.Count + " tile(s)");
        }

        /// <summary>
        /// Returns null and places nothing when the rounded cell is off the board or already holds
        /// a tile.
        /// </summary>
        private DungeonTileController PlacePositioning(DungeonTilePositioning positioning)
        {
            // FloorToInt(v + 0.5) rounds to the nearest cell, halves upward: x 2.5 gives 3, x 1.49
            // gives 1; the position's z becomes the grid row.
            GridPosition cell = new GridPosition(Mathf.FloorToInt(positioning.Position.x + 0.5f), Mathf.FloorToInt(positioning.Position.z + 0.5f));
            if (!_dungeonGrid.IsValid(cell.x, cell.y) || _dungeonGrid[cell.x, cell.y] != null)
            {
                return null;
            }
            DungeonTileController tile = SpawnDungeonTile(positioning.TilePrefab);
            // Yaw to quarter turns: 270° gives floor(3.5) = 3, 359° gives floor(4.49) = 4 and 4 %
            // 4 = 0; the extra + 4 and % 4 keep any negative result in 0..3.
            TileRotationEnum rotation = (TileRotationEnum)(((Mathf.FloorToInt(positioning.Rotation.eulerAngles.y / 90f + 0.5f) % 4) + 4) % 4);
            Place(tile, cell, rotation, true);
            return tile;
        }

        /// <summary>
        /// An infinite dungeon going deeper: every tile moves half the board southwards (the tiles pushed off the
        /// board are gone) and the exit tile stands again at its cell.
        /// </summary>
        public void ShiftBoard()
        {
            // An exploration running under the shift (the exit was reached) stops there.
            _generation++;
            // Cleared here because the stopped run's finally sees another generation and leaves
            // the flag alone; without this no exploration could start again.
            _exploring = false;
            // A 5-row board shifts by 2: rows 0 and 1 are removed, row 2 becomes row 0 and row 4
            // becomes row 2; a 1-row board gives 0, raised to 1, so every tile goes.
            int shift = Mathf.Max(1, _dungeonGrid.Height / 2);
            // Rows are walked upward, so row y - shift is already emptied (destroyed or moved on)
            // before a tile moves into it.
            for (int y = 0; y < _dungeonGrid.Height; y++)
            {
                for (int x = 0; x < _dungeonGrid.Width; x++)
                {
                    DungeonTileController tile = _dungeonGrid[x, y];
                    if (tile == null)
                    {
                        continue;
                    }
                    if (y < shift)
                    {
                        _dungeonGrid[x, y] = null;
                        _exploredTiles.Remove(tile);
                        // Hidden at once because Destroy only takes effect at the end of the
                        // frame.
                        tile.gameObject.SetActive(false);
                        Destroy(tile.gameObject);
                        continue;
                    }
                    _dungeonGrid.ChangePosition(x, y, x, y - shift);
                    // Transform and name follow the grid move so they match the new row.
                    tile.transform.localPosition = CellPosition(new GridPosition(x, y - shift));
                    tile.name = "Tile_" + x + "_" + (y - shift);
                }
            }
            // With the default 5x5 source the exit sits at (2,4); after the shift the old row 4 is
            // row 2, so (2,4) is free again and the exit returns there; an occupied cell would
            // make PlacePositioning skip it.
            PlacePositioning(_dungeonDefinition.TilePositionings[1]);
            RefreshCells();
            Debug.Log("DUNGEON BOARD : board shifted by " + shift + " row(s)");
        }

        private void Prepare(int sizeX, int sizeY, DungeonTileset tileset)
        {
            // ShutDown first, so roots, cells and lookups of an earlier board never mix with the
            // new one.
            ShutDown();
            _dungeonTileBuilder.SetTileset(tileset);
            _dungeonGrid = new DungeonGrid(sizeX, sizeY);
            _cellsRoot = NewChild("Cells");
            _tilesRoot = NewChild("Tiles");
            _cardTilesRoot = NewChild("CardTiles");
            _cells = new GameObject[_dungeonGrid.Width, _dungeonGrid.Height];
            for (int y = 0; y < _dungeonGrid.Height; y++)
            {
                for (int x = 0; x < _dungeonGrid.Width; x++)
                {
                    GameObject cell = new GameObject("Cell_" + x + "_" + y);
                    cell.transform.SetParent(_cellsRoot, false);
                    cell.transform.localPosition = CellPosition(new GridPosition(x, y));
                    // Every cell gets an interaction target in the ENCOUNTER category; cells start
                    // active and RefreshCells hides those that are not valid drop targets.
                    Interaction.InteractionController target = cell.AddComponent<Interaction.InteractionController>();
                    target.SetCategory(InteractionCategoryEnum.ENCOUNTER);
                    _cells[x, y] = cell;
                    _cellByObject[cell] = new GridPosition(x, y);
                }
            }
        }

        private Transform NewChild(string childName)
        {
            GameObject child = new GameObject(childName);
            child.transform.SetParent(transform, false);
            return child.transform;
        }

        public void ShutDown()
        {
            // Any running tile interaction is cancelled before its board objects are destroyed.
            GlobalManager.DungeonTileInteractionManager.CancelInteraction();
            foreach (Transform root in new[] { _cellsRoot, _tilesRoot, _cardTilesRoot })
            {
                // Unity's overloaded == makes a destroyed root compare null, so a second ShutDown
                // skips roots already destroyed.
                if (root != null)
                {
                    root.gameObject.SetActive(false);
                    Destroy(root.gameObject);
                }
            }
            _cellByObject.Clear();
            _exploredTiles.Clear();
            _dungeonGrid = null;
            _dungeonDefinition = null;
            _initialized = false;
            // A running exploration compares against this counter after each room and encounter
            // and stops once it changes.
            _generation++;
            _exploring = false;
            _explorationBlocked = false;
            _explorationEndsTurn = false;
        }

        /// <summary>
        /// Builds a tile off the board (hidden) for a tile card; placing it puts it on the board.
        /// </summary>
        public DungeonTileController SpawnDungeonTile(GameObject dungeonTilePrefab)
        {
            // Built under the card-tile root and hidden until PreviewTile or Place shows it.
            DungeonTileController tile = _dungeonTileBuilder.BuildDungeonTile(dungeonTilePrefab, _cardTilesRoot);
            FinishTile(tile, dungeonTilePrefab);
            tile.gameObject.SetActive(false);
            return tile;
        }

        private void FinishTile(DungeonTileController tile, GameObject prefab)
        {
            // Applies the builder's current tileset, then evaluates side connections including
            // those on inactive children.
            _dungeonTileBuilder.ChangeTileset(tile);
            foreach (DungeonTileSideConnection connection in tile.GetComponentsInChildren<DungeonTileSideConnection>(true))
            {
                connection.EvaluateSideConnection();
            }
            // The prefab name serves until Place renames the tile after its cell; the source
            // prefab is kept for the placed log and the save.
            tile.name = prefab.name;
            tile.SetSourcePrefab(prefab);
        }

        //=============================================================
        // Placement
        //=============================================================
        public bool IsPlaced(DungeonTileController tile)
        {
            // A tile counts as placed only when the grid slot at its own position holds it; a
            // previewed tile has a position but is not in the grid, so it is not placed.
            return tile != null && _dungeonGrid != null && _dungeonGrid.PositionIsValid(tile.Position) && _dungeonGrid[tile.Position] == tile;
        }

        /// <summary>
        /// Yields row by row (y outer, x inner), lazily; yields nothing when no board is prepared.
        /// </summary>
        public IEnumerable<DungeonTileController> GetPlacedTiles()
        {
            if (_dungeonGrid == null)
            {
                yield break;
            }
            for (int y = 0; y < _dungeonGrid.Height; y++)
            {
                for (int x = 0; x < _dungeonGrid.Width; x++)
                {
                    if (_dungeonGrid[x, y] != null)
                    {
                        yield return _dungeonGrid[x, y];
                    }
                }
            }
        }

        /// <summary>
        /// The cell a drop target stands for: a cell object, or anything inside a placed tile.
        /// </summary>
        public bool TryGetCell(GameObject target, out TilePosition cell)
        {
            // Parents are walked first, so a hit on any child of a cell object resolves to that
            // cell; cells carry no rotation, hence N.
            cell = TilePosition.None;
            for (Transform current = target == null ? null : target.transform; current != null; current = current.parent)
            {
                if (_cellByObject.TryGetValue(current.gameObject, out GridPosition position))
                {
                    cell = new TilePosition(position.x, position.y, TileRotationEnum.N);
                    return true;
                }
            }
            // Otherwise the tile owning the target is searched; a placed tile answers with its own
            // position, rotation included.
            DungeonTileController tile = DungeonTileHelper.FindMyDungeonTile(target, 16);
            if (IsPlaced(tile))
            {
                cell = tile.Position;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The placed tile a drop target stands for: anything inside a placed tile, or the cell it stands on.
        /// </summary>
        public bool TryGetTile(GameObject target, out DungeonTileController tile)
        {
            tile = null;
            // TryGetCell may resolve to an empty cell object, which holds no tile and so fails
            // here.
            if (!TryGetCell(target, out TilePosition cell) || _dungeonGrid[cell] == null)
            {
                return false;
            }
            tile = _dungeonGrid[cell];
            return true;
        }

        /// <summary>
        /// A free cell where one of the tile's open slots (under its current rotation) meets an open slot of a
        /// reachable room that lets the way through.
        /// </summary>
        public bool CanPlaceTile(DungeonTileController tile, TilePosition cell)
        {
            // Refuses before a board is built, for a tile already on the board, and for cells off
            // the board or taken.
            if (!_initialized || IsPlaced(tile) || !_dungeonGrid.PositionIsValid(cell) || _dungeonGrid[cell] != null)
            {
                return false;
            }
            PlacedBoardView view = new PlacedBoardView(_dungeonGrid);
            GridPosition position = new GridPosition(cell.x, cell.y);
            // One list reused for every slot and cleared before each probe.
            List<DungeonTileRoom> across = new List<DungeonTileRoom>();
            foreach (DungeonTileRoom room in tile.GetRoomArray())
            {
                // Only slots both on the room's sides and open on the tile count; they are turned
                // to board directions with the preview rotation, so rotating the preview changes
                // the answer.
                TileConnectionsEnum open = ConnectionHelper.FromRelativeToAbsolute(room.SideSlots & tile.OpenConnections, tile.Position.Rotation);
                foreach (TileConnectionsEnum slot in Slots(open))
                {
                    across.Clear();
                    // The candidate cell is probed while the tile is not yet in the grid; one
                    // linked slot facing a reachable room that lets the way through is enough to
                    // allow placement.
                    if (DungeonRoomLinks.CollectBeyondSide(view, position, slot, tile.Position.Rotation, across, out GridPosition _) == RoomSideFacingEnum.LINKED
                        && across.Exists(other => other.Reachable && !other.BlocksExternalConnections()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the tile over a cell while its card is dragged.
        /// </summary>
        public void PreviewTile(DungeonTileController tile, TilePosition cell)
        {
            if (IsPlaced(tile) || !_dungeonGrid.PositionIsValid(cell))
            {
                return;
            }
            // A move means the tile appears or changes cell; a rotation alone does not, since
            // RotatePreview raises its own event.
            bool moved = !tile.gameObject.activeSelf || tile.Position.x != cell.x || tile.Position.y != cell.y;
            tile.SetPosition(new TilePosition(cell.x, cell.y, tile.Position.Rotation));
            // The preview stands half a unit above its cell; Place later sets it at cell height.
            tile.transform.localPosition = CellPosition(new GridPosition(cell.x, cell.y)) + Vector3.up * 0.5f;
            tile.transform.localRotation = RotationOf(tile.Position.Rotation);
            tile.gameObject.SetActive(true);
            if (moved)
            {
                // Hovering the same cell again raises no event.
                GameEventDispatcher.InvokeOnDungeonTileMoved(new DungeonTileMovedEvent());
            }
        }

        /// <summary>
        /// Turns a tile that is not placed yet a quarter clockwise.
        /// </summary>
        public void RotatePreview(DungeonTileController tile)
        {
            if (IsPlaced(tile))
            {
                return;
            }
            // Steps the rotation by one and wraps: 3 becomes (3 + 1) % 4 = 0; RotationOf turns
            // each step into 90° of yaw.
            TileRotationEnum rotation = (TileRotationEnum)(((int)tile.Position.Rotation + 1) % 4);
            tile.SetPosition(new TilePosition(tile.Position.x, tile.Position.y, rotation));
            tile.transform.localRotation = RotationOf(rotation);
            Debug.Log("DUNGEON BOARD : " + tile.name + " turned to " + rotation);
            GameEventDispatcher.InvokeOnDungeonTileRotation(new DungeonTileRotationEvent());
        }

        /// <summary>
        /// Takes a previewed tile back off the board.
        /// </summary>
        public void CancelPreview(DungeonTileController tile)
        {
            if (IsPlaced(tile))
            {
                return;
            }
            // Cell (-1, -1) lies off every grid, so the tile counts as neither placed nor over a
            // cell; the next PreviewTile sees it inactive and raises a move.
            tile.SetPosition(new TilePosition(-1, -1, tile.Position.Rotation));
            tile.transform.localPosition = new Vector3(0, -15, 0);
            tile.gameObject.SetActive(false);
        }

        /// <summary>
        /// Places a tile where CanPlaceTile allows it and explores what it opens.
        /// </summary>
        public void PlaceTile(DungeonTileController tile, TilePosition cell)
        {
            // Does not check CanPlaceTile itself, so callers must; the rotation is the one set
            // while previewing, and the true argument makes the ensuing exploration end the card
            // turn.
            Place(tile, new GridPosition(cell.x, cell.y), tile.Position.Rotation, false);
            RunExploration(true);
        }

        private void Place(DungeonTileController tile, GridPosition cell, TileRotationEnum rotation, bool onBuild)
        {
            // Writes the slot unconditionally, so callers make sure it is free; the grid is
            // updated first because LinkAdjacentWalls finds neighbours through it.
            _dungeonGrid[cell.x, cell.y] = tile;
            tile.SetPosition(new TilePosition(cell.x, cell.y, rotation));
            // worldPositionStays false makes the local position, rotation and scale set below
            // relative to the board.
            tile.transform.SetParent(_tilesRoot, false);
            tile.transform.localPosition = CellPosition(cell);
            tile.transform.localRotation = RotationOf(rotation);
            tile.transform.localScale = Vector3.one;
            tile.name = "Tile_" + cell.x + "_" + cell.y;
            tile.gameObject.SetActive(true);
            LinkAdjacentWalls(tile);
            tile.Deploy();
            RefreshCells();
            Debug.Log("DUNGEON BOARD : " + (tile.SourcePrefab != null ? tile.SourcePrefab.name : tile.name) + " placed at " + tile.Position);
            // onBuild tells listeners whether the tile came with the board or from a card.
            GameEventDispatcher.InvokeOnDungeonTilePlaced(new DungeonTilePlacedEvent(onBuild));
        }

        /// <summary>
        /// Pairs each side wall of the tile with the wall facing it on the next tile, so a hammer breaks both.
        /// </summary>
        private void LinkAdjacentWalls(DungeonTileController tile)
        {
            // Only active walls that are side connections take part.
            foreach (AssociatedAdjacentWall wall in tile.GetComponentsInChildren<AssociatedAdjacentWall>(false))
            {
                if (!wall.TryGetComponent(out DungeonTileSideConnection connection) || !connection.IsSideConnection)
                {
                    continue;
                }
                // The wall's side is turned into a board direction and stepped one cell to find
                // the neighbour.
                TileConnectionsEnum absolute = ConnectionHelper.FromRelativeToAbsolute(connection.RelativeConnectionSide, tile.Position.Rotation);
                GridPosition next = new GridPosition(tile.Position.x, tile.Position.y).Step(ConnectionHelper.SideIndex(absolute));
                DungeonTileController neighbour = _dungeonGrid.IsValid(next.x, next.y) ? _dungeonGrid[next.x, next.y] : null;
                if (neighbour == null)
                {
                    continue;
                }
                // The opposite board direction is turned into the neighbour's own frame, giving
                // the side of its wall that faces back.
                TileConnectionsEnum facing = ConnectionHelper.FromAbsoluteToRelative(ConnectionHelper.Opposite(absolute), neighbour.Position.Rotation);
                foreach (AssociatedAdjacentWall other in neighbour.GetComponentsInChildren<AssociatedAdjacentWall>(false))
                {
                    if (other.TryGetComponent(out DungeonTileSideConnection otherConnection) && otherConnection.RelativeConnectionSide == facing)
                    {
                        // Links are set both ways, so the tile placed later also links the earlier
                        // one.
                        wall.SetAdjacentWall(other.gameObject);
                        other.SetAdjacentWall(wall.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Cells show (as drop targets) while free and next to a placed tile.
        /// </summary>
        private void RefreshCells()
        {
            for (int y = 0; y < _dungeonGrid.Height; y++)
            {
                for (int x = 0; x < _dungeonGrid.Width; x++)
                {
                    bool nextToTile = false;
                    // Checks the four orthogonal neighbours through Step(0..3), skipping any off
                    // the board.
                    for (int side = 0; side < 4; side++)
                    {
                        GridPosition next = new GridPosition(x, y).Step(side);
                        nextToTile |= _dungeonGrid.IsValid(next.x, next.y) && _dungeonGrid[next.x, next.y] != null;
                    }
                    // Example: with one tile at (2,0), only (1,0), (3,0) and (2,1) show; the
                    // tile's own cell hides because it is taken.
                    _cells[x, y].SetActive(_dungeonGrid[x, y] == null && nextToTile);
                }
            }
        }

        private static Vector3 CellPosition(GridPosition cell)
        {
            // Grid x maps to local x and grid y to local z, each scaled by the tile size.
            return new Vector3(cell.x * DungeonTileController.TileSize, 0, cell.y * DungeonTileController.TileSize);
        }

        private static Quaternion RotationOf(TileRotationEnum rotation)
        {
            return Quaternion.Euler(0, 90 * (int)rotation, 0);
        }

        private static IEnumerable<TileConnectionsEnum> Slots(TileConnectionsEnum mask)
        {
            // Splits the low 8 bits into single flags, lowest first: a mask of 0b101 yields 1 then
            // 4.
            for (int bit = 0; bit < 8; bit++)
            {
                if (((int)mask & (1 << bit)) != 0)
                {
                    yield return (TileConnectionsEnum)(1 << bit);
                }
            }
        }

        //=============================================================
        // Exploration
        //=============================================================
        /// <summary>
        /// Resumes an exploration an encounter stopped (GameManager.ProceedWithExploration).
        /// </summary>
        public void ContinueExploration()
        {
            // Passes false, but a turn end still pending from the blocked run is raised when this
            // run finishes.
            RunExploration(false);
        }

        /// <summary>
        /// Explores every reachable room not explored yet, triggering its encounters, until nothing new is reached
        /// or an encounter blocks. The exploration a placement started raises DungeonExplorationEndEvent when it ends
        /// (which ends the card turn), even when an encounter held it for a while.
        /// </summary>
        private void RunExploration(bool endsCardTurn)
        {
            if (!_initialized || _exploring)
            {
                return;
            }
            _exploring = true;
            // OR keeps a pending turn end from a run an encounter blocked earlier.
            _explorationEndsTurn |= endsCardTurn;
            // Captured so a rebuild or shift during an encounter is noticed after it.
            int generation = _generation;
            int exploredRooms = 0;
            try
            {
                while (true)
                {
                    // Recomputed on each pass because exploring a room can change what blocks,
                    // opening new rooms; the recompute also marks newly reached rooms reachable.
                    List<DungeonTileRoom> reached = RecomputeReachable().FindAll(room => !room.Explored);
                    if (reached.Count == 0)
                    {
                        break;
                    }
                    foreach (DungeonTileRoom room in reached)
                    {
                        ExploreRoom(room, generation);
                        exploredRooms++;
                        // The board was shut down or shifted; the fields now belong to the new
                        // board, so the run leaves without touching them.
                        if (generation != _generation)
                        {
                            return;
                        }
                        if (room.BlocksExploration())
                        {
                            // The pending turn end stays stored for the run that resumes.
                            _explorationBlocked = true;
                            Debug.Log("DUNGEON BOARD : exploration blocked in " + room.DungeonTileController.name + "/" + room.name);
                            return;
                        }
                    }
                }

                _explorationBlocked = false;
                bool endsTurn = _explorationEndsTurn;
                // The pending flag is consumed here, so the end event fires once per card turn.
                _explorationEndsTurn = false;
                if (endsTurn || exploredRooms > 0)
                {
                    Debug.Log("DUNGEON BOARD : exploration ended, " + exploredRooms + " room(s) explored");
                }
                if (endsTurn)
                {
                    GameEventDispatcher.InvokeOnDungeonExplorationEnd(new DungeonExplorationEndEvent());
                }
            }
            finally
            {
                // A run from an older generation never clears the flag of the board that replaced
                // it.
                if (generation == _generation)
                {
                    _exploring = false;
                }
            }
        }

        private void ExploreRoom(DungeonTileRoom room, int generation)
        {
            // Marked explored before its encounters run, so the next recompute does not return it
            // again.
            room.SetExplored(true);
            DungeonTileController tile = room.DungeonTileController;
            if (_exploredTiles.Add(tile))
            {
                GlobalManager.GameContext.GameMetricsCollector.GameMetrics.AddExploredTiles(1);
            }

            // Indexed, so an encounter rolled during the pass (a successive encounter) is explored too.
            List<EncounterController> encounters = room.EncounterControllerList;
            for (int i = 0; i < encounters.Count; i++)
            {
                EncounterController encounter = encounters[i];
                // Only deployed encounters set to trigger on exploring, and triggerable now, fire
                // here.
                if (encounter != null && encounter.Deployed && encounter.AutoTriggerOnExplore && encounter.IsTriggerable())
                {
                    encounter.TriggerOnExploration();
                    // Stops at a rebuild or at the first encounter that blocks; RunExploration
                    // then checks the room itself.
                    if (generation != _generation || encounter.BlocksExploration())
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Spreads reachability from the reachable rooms through open, linked slots and broken internal walls; a
        /// room whose encounter blocks exploration (or passage) is entered but not passed. Returns the reachable rooms
        /// in order.
        /// </summary>
        private List<DungeonTileRoom> RecomputeReachable()
        {
            List<DungeonTileRoom> order = new List<DungeonTileRoom>();
            Queue<DungeonTileRoom> queue = new Queue<DungeonTileRoom>();
            // Every room already reachable seeds the queue; this pass only adds reachability and
            // never clears it.
            foreach (DungeonTileController tile in GetPlacedTiles())
            {
                foreach (DungeonTileRoom room in tile.GetRoomArray())
                {
                    if (room.Reachable)
                    {
                        queue.Enqueue(room);
                        order.Add(room);
                    }
                }
            }

            PlacedBoardView view = new PlacedBoardView(_dungeonGrid);
            List<DungeonTileRoom> across = new List<DungeonTileRoom>();
            while (queue.Count > 0)
            {
                DungeonTileRoom room = queue.Dequeue();
                DungeonTileController tile = room.DungeonTileController;
                // A blocked room stays reachable and listed but spreads nothing.
                if (room.BlocksExploration())
                {
                    continue;
                }
                across.Clear();
                // Rooms of the same tile linked to this one are reached unless the room blocks its
                // internal connections.
                if (!room.BlocksInternalConnections())
                {
                    across.AddRange(tile.GetLinkedRooms(room));
                }
                // A room whose encounter blocks its passage is entered, but leads to no other tile.
                TileConnectionsEnum open = room.BlocksExternalConnections() ? TileConnectionsEnum.NONE : view.GetOpenConnections(room, tile);
                foreach (TileConnectionsEnum slot in Slots(open))
                {
                    // Each open slot adds the rooms across that side on the neighbouring tile.
                    DungeonRoomLinks.CollectBeyondSide(view, new GridPosition(tile.Position.x, tile.Position.y), slot, tile.Position.Rotation, across, out GridPosition _);
                }
                foreach (DungeonTileRoom next in across)
                {
                    // Only rooms not yet reachable are queued, so each room is queued at most once
                    // and the walk ends; seeds come first in the order, then rooms in the order
                    // they were reached.
                    if (!next.Reachable)
                    {
                        next.SetReachable(true);
                        queue.Enqueue(next);
                        order.Add(next);
                    }
                }
            }
            return order;
        }

        //=============================================================
        // Clicks
        //=============================================================
        /// <summary>
        /// A click on a board object: the target of the running tile interaction, else an encounter's player
        /// trigger (encounters of rooms not reached yet refuse, doors answer for themselves).
        /// </summary>
        public void HandleClick(GameObject clicked)
        {
            DungeonTileInteractionManager interactionManager = GlobalManager.DungeonTileInteractionManager;
            bool done;
            if (interactionManager.IsInteracting)
            {
                // While a tile interaction runs, every click goes to it, and its result says
                // whether it acted.
                done = interactionManager.TryActivate(clicked);
            }
            else
            {
                // Searched upward, so a click on any part of an encounter reaches it.
                EncounterController encounter = clicked.GetComponentInParent<EncounterController>();
                if (encounter == null)
                {
                    return;
                }
                // Doors skip the reachability check here.
                if (!(encounter is EncounterControllerDoor) && !encounter.ParentDungeonTileRoom.Reachable)
                {
                    Debug.Log("DUNGEON BOARD : " + encounter.name + " is not reachable yet");
                    return;
                }
                done = encounter.TriggerByPlayer();
            }
            // A held exploration goes on when its creature's combat ends (ContinueExploration), not on a click.
            if (done && !_explorationBlocked)
            {
                RunExploration(false);
            }
        }

        //=============================================================
        // Save
        //=============================================================
        public BoardSnapshot CaptureSnapshot()
        {
            // Needs a prepared board.
            BoardSnapshot snapshot = new BoardSnapshot
            {
                GridSizeX = _dungeonGrid.Width,
                GridSizeY = _dungeonGrid.Height,
            };
            // In placement order (the order of the tiles root), so a restored board lists its tiles as before.
            for (int i = 0; i < _tilesRoot.childCount; i++)
            {
                // Children of the tiles root follow their placement order; IsPlaced leaves out
                // tiles taken off the grid, such as those ShiftBoard removed that are not yet
                // destroyed.
                if (_tilesRoot.GetChild(i).TryGetComponent(out DungeonTileController tile) && IsPlaced(tile))
                {
                    snapshot.Tiles.Add(tile.CaptureSnapshot());
                }
            }
            return snapshot;
        }
    }
}
