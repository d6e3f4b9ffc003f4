/*
 * Builds and tracks one dungeon tile through its life. InitRooms readies the rooms and the
 * open-side mask, SpawnEncounters and SpawnRandomDoors roll content through chance gates, and
 * Deploy makes it all live. The open-side mask is shared state: doors close it,
 * DiscardLiveEncounters reopens it and a restore overwrites it. Saving walks rooms, encounters,
 * doors, broken walls and removed presences into a TileSnapshot. Restoring runs
 * DiscardLiveEncounters, then SpawnEncountersFromSnapshot and SpawnDoorsFromSnapshot, then
 * ReapplyEncounterSnapshots once the whole board stands, with paths from PathUnder resolved by
 * Transform.Find linking saved entries back to spawners and presences.
 */
using System.Collections.Generic;
using System.Linq;
using Dungeon;
using Encounters;
using Enums;
using Game.Save;
using Helpers;
using Managers;
using UnityEngine;
using Utils;

namespace DungeonTiles
{
    /// <summary>
    /// A dungeon tile: a 2x2 square of rooms with two connection slots per side. It spawns its encounters and
    /// random doors, keeps which of its side slots are open, and where it stands on the board.
    /// </summary>
    public class DungeonTileController : MonoBehaviour
    {
        /// <summary>Width of a tile in world units.</summary>
        public const float TileSize = 2f;

        [SerializeField] private bool _isExternalWall;
        /// <summary>
        /// SpawnEncounters skips these spawners, so only SpawnRandomDoors rolls them.
        /// </summary>
        [Tooltip("Spawners of the doors that may close a side slot; their door controllers carry a DungeonTileSideConnection.")]
        [SerializeField] private EncounterSpawner[] _doorSpawners = new EncounterSpawner[0];

        /// <summary>
        /// Starts as TilePosition.None until SetPosition runs; CaptureSnapshot reads x, y and
        /// Rotation from it.
        /// </summary>
        private TilePosition _position = TilePosition.None;
        /// <summary>
        /// Cached by GetRoomArray and rebuilt by InitRooms. Room indices saved in RoomsExplored
        /// refer to this array's order, so the child hierarchy must be the same when saving and
        /// restoring.
        /// </summary>
        private DungeonTileRoom[] _rooms;
        /// <summary>
        /// Flags mask of open side slots relative to the tile. OR adds a slot and AND with the
        /// complement removes it, so opening an open slot or closing a closed one changes nothing.
        /// </summary>
        private TileConnectionsEnum _openConnections = TileConnectionsEnum.NONE;
        /// <summary>
        /// Every door the tile tracks, whether pre-spawned or registered from outside. Entries
        /// compare equal to null once Unity destroys a door, so reads go through GetDoors.
        /// </summary>
        private readonly List<EncounterControllerDoor> _doors = new List<EncounterControllerDoor>();
        private readonly List<EncounterControllerDoor> _preSpawnedDoors = new List<EncounterControllerDoor>();
        /// <summary>
        /// Stored by GameObject name, so walls sharing a name count once and a restore breaks every
        /// connection carrying that name.
        /// </summary>
        private readonly List<string> _brokenInternalWalls = new List<string>();
        /// <summary>
        /// Encounters spawned during a restore, paired with their saved state and held until
        /// ReapplyEncounterSnapshots runs.
        /// </summary>
        private readonly List<KeyValuePair<EncounterController, EncounterSnapshot>> _pendingSnapshots = new List<KeyValuePair<EncounterController, EncounterSnapshot>>();
        /// <summary>
        /// Set by SetSourcePrefab. CaptureSnapshot needs it for the registry key and to compare
        /// presences, so it must be set before saving.
        /// </summary>
        private GameObject _sourcePrefab;

        public TilePosition Position => _position;
        /// <summary>The prefab the tile was built from.</summary>
        public GameObject SourcePrefab => _sourcePrefab;
        public bool IsExternalWall => _isExternalWall;

        /// <summary>The side slots (relative to the tile) open right now.</summary>
        public TileConnectionsEnum OpenConnections => _openConnections;

        public void SetPosition(TilePosition position)
        {
            _position = position;
        }

        public void SetSourcePrefab(GameObject sourcePrefab)
        {
            _sourcePrefab = sourcePrefab;
        }

        public DungeonTileRoom[] GetRoomArray()
        {
            // Filled on first use; rooms added to the hierarchy later stay unseen until InitRooms
            // rebuilds the cache.
            if (_rooms == null)
            {
                _rooms = GetComponentsInChildren<DungeonTileRoom>(true);
            }
            return _rooms;
        }

        //=============================================================
        // Build
        //=============================================================
        public void SpawnEncounters()
        {
            int level = GlobalManager.GameContext.DungeonLevel;
            // The true argument includes inactive children, so spawners under disabled objects
            // still roll.
            foreach (EncounterSpawner spawner in GetComponentsInChildren<EncounterSpawner>(true))
            {
                // Every spawner other than a door spawner must pass a Chance.Success gate for its
                // own transform before a definition is chosen.
                if (_doorSpawners.Contains(spawner) || !Chance.Success(spawner.transform))
                {
                    continue;
                }
                EncounterDefinition definition = spawner.SelectEncounterDefinition(level);
                // A spawner with no definition for this level spawns nothing.
                if (definition != null)
                {
                    EncounterSpawner.SpawnEncounter(definition);
                }
            }
        }

        /// <summary>
        /// Sets up the rooms (their encounters and side slots) and opens the slots the prefab builds as openings.
        /// </summary>
        public void InitRooms()
        {
            // Rebuilds the cache and resets the mask, so calling this again drops slots opened by
            // doors or OpenSide. Example: two rooms with initial slots A and B leave a mask of
            // A|B.
            _rooms = GetComponentsInChildren<DungeonTileRoom>(true);
            _openConnections = TileConnectionsEnum.NONE;
            foreach (DungeonTileRoom room in _rooms)
            {
                room.Init(this);
                _openConnections |= room.InitialOpenSlots;
            }
        }

        public void SpawnRandomDoors()
        {
            int level = GlobalManager.GameContext.DungeonLevel;
            foreach (EncounterSpawner spawner in _doorSpawners)
            {
                // Each door spawner rolls on its own, so anything from no side to every side may
                // get a door.
                if (!Chance.Success(spawner.transform))
                {
                    continue;
                }
                EncounterDefinition definition = spawner.SelectEncounterDefinition(level);
                if (definition != null)
                {
                    SetUpPreSpawnedDoor(EncounterSpawner.SpawnEncounter(definition));
                }
            }
        }

        private void SetUpPreSpawnedDoor(EncounterController controller)
        {
            // The spawned controller must be an EncounterControllerDoor; otherwise the cast throws
            // InvalidCastException.
            EncounterControllerDoor door = (EncounterControllerDoor)controller;
            door.SetPreSpawned(true);
            TileConnectionsEnum side = door.GetConnectionSide();
            // The door's side is closed through DungeonTileHelper, then the room owning that side
            // becomes the door's room.
            DungeonTileHelper.CloseRelativeSideConnection(this, side);
            door.SetParentDungeonTileRoom(GetRoomBySide(side));
            door.SetBlocksPassage(false);
            // The door is kept in both lists: _preSpawnedDoors answers GetPreSpawnedDoors, while
            // _doors feeds Deploy, saving and discarding.
            _preSpawnedDoors.Add(door);
            RegisterDoor(door);
        }

        /// <summary>
        /// Puts the tile live on the board: every encounter and door is deployed.
        /// </summary>
        public void Deploy()
        {
            foreach (EncounterController encounter in GetEncounterControllers())
            {
                encounter.Deploy();
            }
            foreach (EncounterControllerDoor door in GetDoors())
            {
                door.Deploy();
            }
        }

        //=============================================================
        // Queries
        //=============================================================
        /// <summary>
        /// The encounters of every room (doors apart).
        /// </summary>
        public List<EncounterController> GetEncounterControllers()
        {
            List<EncounterController> encounters = new List<EncounterController>();
            foreach (DungeonTileRoom room in GetRoomArray())
            {
                // Destroyed encounters compare equal to null in Unity and are filtered out, so the
                // result holds live controllers only.
                encounters.AddRange(room.EncounterControllerList.Where(encounter => encounter != null));
            }
            return encounters;
        }

        public IEnumerable<EncounterControllerDoor> GetPreSpawnedDoors()
        {
            return _preSpawnedDoors.Where(door => door != null);
        }

        private IEnumerable<EncounterControllerDoor> GetDoors()
        {
            return _doors.Where(door => door != null);
        }

        /// <summary>
        /// The room owning a side slot (relative); the first room when none does.
        /// </summary>
        private DungeonTileRoom GetRoomBySide(TileConnectionsEnum side)
        {
            DungeonTileRoom[] rooms = GetRoomArray();
            foreach (DungeonTileRoom room in rooms)
            {
                // A side value may carry several flags; the first room, in GetRoomArray order,
                // that shares any of them wins.
                if ((room.SideSlots & side) != 0)
                {
                    return room;
                }
            }
            // Returns null only when the tile has no rooms.
            return rooms.Length > 0 ? rooms[0] : null;
        }

        /// <summary>
        /// The rooms of this tile linked to a room by a broken internal wall.
        /// </summary>
        public List<DungeonTileRoom> GetLinkedRooms(DungeonTileRoom room)
        {
            List<DungeonTileRoom> linked = new List<DungeonTileRoom>();
            foreach (DungeonTileInternalConnection connection in GetComponentsInChildren<DungeonTileInternalConnection>(true))
            {
                // A connection counts only when it is internal, its RoomConnection object exists
                // and is active, and it touches the room. BreakInternalWall is what activates that
                // object.
                if (!connection.IsInternalConnection || connection.RoomConnection == null
                    || !connection.RoomConnection.gameObject.activeSelf || !connection.Rooms.Contains(room))
                {
                    continue;
                }
                foreach (DungeonTileRoom other in connection.Rooms)
                {
                    // Each other room appears once, even when several broken walls lead to it.
                    if (other != null && other != room && !linked.Contains(other))
                    {
                        linked.Add(other);
                    }
                }
            }
            return linked;
        }

        //=============================================================
        // Connections
        //=============================================================
        public void OpenSide(TileConnectionsEnum side)
        {
            _openConnections |= side;
        }

        public void CloseSide(TileConnectionsEnum side)
        {
            _openConnections &= ~side;
        }

        public void OpenConnectionByDoor(TileConnectionsEnum side)
        {
            OpenSide(side);
        }

        /// <summary>
        /// Closes a side slot for a door and returns the room the door belongs to.
        /// </summary>
        public DungeonTileRoom CloseConnectionByDoor(TileConnectionsEnum side)
        {
            // The lookup uses each room's fixed SideSlots and not the open mask, so closing first
            // does not change which room is returned.
            CloseSide(side);
            return GetRoomBySide(side);
        }

        public void RegisterDoor(EncounterControllerDoor door)
        {
            if (!_doors.Contains(door))
            {
                _doors.Add(door);
            }
        }

        public void RegisterBrokenInternalWall(GameObject wall)
        {
            if (!_brokenInternalWalls.Contains(wall.name))
            {
                _brokenInternalWalls.Add(wall.name);
            }
        }

        //=============================================================
        // Save / restore
        //=============================================================
        public TileSnapshot CaptureSnapshot()
        {
            GlobalManager.RunContentRegistry.TryGetKey(_sourcePrefab, out string prefabKey);
            TileSnapshot snapshot = new TileSnapshot
            {
                TilePrefabKey = prefabKey,
                X = _position.x,
                Y = _position.y,
                Rotation = (int)_position.Rotation,
                Placed = GlobalManager.DungeonBoardController.IsPlaced(this),
            };
            DungeonTileRoom[] rooms = GetRoomArray();
            for (int i = 0; i < rooms.Length; i++)
            {
                // Explored rooms are saved by their index in GetRoomArray.
                if (rooms[i].Explored)
                {
                    snapshot.RoomsExplored.Add(i);
                }
            }
            foreach (EncounterController encounter in GetEncounterControllers())
            {
                snapshot.Encounters.Add(encounter.CaptureSnapshot());
            }
            foreach (EncounterControllerDoor door in GetDoors())
            {
                snapshot.Doors.Add(door.CaptureSnapshot());
            }
            snapshot.BrokenWalls.AddRange(_brokenInternalWalls);
            // Each chance-rolled object of the prefab is looked up at the same path in this tile;
            // a path that no longer resolves means its roll removed it. Example: a prefab child at
            // RoomA/Torch that is missing from the tile saves "RoomA/Torch".
            foreach (ChancePresence presence in _sourcePrefab.GetComponentsInChildren<ChancePresence>(true))
            {
                string path = PathUnder(_sourcePrefab.transform, presence.transform);
                if (transform.Find(path) == null)
                {
                    snapshot.AbsentPresences.Add(path);
                }
            }
            // Saved as the raw int value of the flags mask.
            snapshot.OpenConnections = (int)_openConnections;
            return snapshot;
        }

        /// <summary>
        /// A restored tile keeps its presence rolls as saved: what a roll removed stays removed, the rest is not rolled again.
        /// </summary>
        public void ApplyAbsentPresences(List<string> absentPresences)
        {
            foreach (ChancePresence presence in GetComponentsInChildren<ChancePresence>(true))
            {
                // Every presence is disabled, kept or not, before the listed ones are destroyed.
                // Unity defers Destroy to the end of the frame.
                presence.enabled = false;
                if (absentPresences.Contains(PathUnder(transform, presence.transform)))
                {
                    Destroy(presence.gameObject);
                }
            }
        }

        /// <summary>
        /// The path of a child below the root, as Transform.Find takes it.
        /// </summary>
        public static string PathUnder(Transform root, Transform child)
        {
            string path = child.name;
            // Walks up from the parent and stops before the root, so the root's own name is left
            // out. Example: Torch under RoomA under the tile gives RoomA/Torch, and a child
            // directly under the root gives just its name. When root is not an ancestor, every
            // name up to the scene root is prefixed.
            for (Transform current = child.parent; current != null && current != root; current = current.parent)
            {
                path = current.name + "/" + path;
            }
            return path;
        }

        /// <summary>
        /// Destroys the encounters and doors rolled when the tile was built, before a restore.
        /// </summary>
        public void DiscardLiveEncounters()
        {
            foreach (EncounterController encounter in GetEncounterControllers())
            {
                Destroy(encounter.gameObject);
            }
            foreach (EncounterControllerDoor door in GetDoors())
            {
                // Each door closed its side when it was set up, so that side is reopened through
                // DungeonTileHelper before the door goes.
                DungeonTileHelper.OpenSideConnection(this, door.GetConnectionSide());
                Destroy(door.gameObject);
            }
            foreach (DungeonTileRoom room in GetRoomArray())
            {
                // The lists are emptied at once, because Destroy is deferred and the doomed
                // objects would still be listed this frame.
                room.EncounterControllerList.Clear();
            }
            _doors.Clear();
            _preSpawnedDoors.Clear();
            // Pending snapshots from an earlier restore are dropped as well.
            _pendingSnapshots.Clear();
        }

        public void SpawnEncountersFromSnapshot(TileSnapshot snapshot)
        {
            foreach (EncounterSnapshot encounterSnapshot in snapshot.Encounters)
            {
                // Encounters join their room, so GetEncounterControllers and the room both see
                // them.
                EncounterController encounter = SpawnFromSnapshot(encounterSnapshot, true);
                _pendingSnapshots.Add(new KeyValuePair<EncounterController, EncounterSnapshot>(encounter, encounterSnapshot));
            }
        }

        public void SpawnDoorsFromSnapshot(TileSnapshot snapshot)
        {
            foreach (EncounterSnapshot doorSnapshot in snapshot.Doors)
            {
                // Doors spawn without joining a room and are set up like rolled doors, which
                // closes their side again.
                EncounterController controller = SpawnFromSnapshot(doorSnapshot, false);
                SetUpPreSpawnedDoor(controller);
                _pendingSnapshots.Add(new KeyValuePair<EncounterController, EncounterSnapshot>(controller, doorSnapshot));
            }
            // The saved mask replaces what the door setup just changed, so the saved slots win
            // over the per-door closing.
            _openConnections = (TileConnectionsEnum)snapshot.OpenConnections;
            foreach (string wallName in snapshot.BrokenWalls)
            {
                // Each saved wall name is broken again, which reactivates its room connection.
                BreakInternalWall(wallName);
            }
            DungeonTileRoom[] rooms = GetRoomArray();
            foreach (int index in snapshot.RoomsExplored)
            {
                // Rooms are marked reachable before explored; the indices follow the GetRoomArray
                // order that was saved.
                rooms[index].SetReachable(true);
                rooms[index].SetExplored(true);
            }
        }

        /// <summary>
        /// Applies the saved state of the encounters spawned from a snapshot. Deferred: the board calls it once
        /// every tile stands, so encounters read a complete board.
        /// </summary>
        public void ReapplyEncounterSnapshots()
        {
            // Controllers destroyed since spawning compare equal to null and are skipped. The list
            // is then cleared, so a second call applies nothing.
            foreach (KeyValuePair<EncounterController, EncounterSnapshot> pair in _pendingSnapshots)
            {
                if (pair.Key != null)
                {
                    pair.Key.ApplySnapshot(pair.Value);
                }
            }
            _pendingSnapshots.Clear();
        }

        private EncounterController SpawnFromSnapshot(EncounterSnapshot snapshot, bool joinRoom)
        {
            GlobalManager.RunContentRegistry.TryGet(snapshot.ControllerPrefabKey, out GameObject controllerPrefab);
            GlobalManager.RunContentRegistry.TryGet(snapshot.EntityPrefabKey, out GameObject entityPrefab);
            // SpawnerPath is the spawner's path under this tile as
            // EncounterController.CaptureSnapshot writes it, so the tile hierarchy must match the
            // saved one.
            Transform spawner = transform.Find(snapshot.SpawnerPath);
            DungeonTileRoom room = spawner.GetComponentInParent<DungeonTileRoom>(true);
            EncounterDefinition definition = EncounterDefinition.CreateTransient(name + " (Restored Encounter)",
                controllerPrefab, entityPrefab, spawner.gameObject, snapshot.Amount);
            // Doors, and encounters whose spawner has no room above it, use the static spawner and
            // join no room.
            if (room == null || !joinRoom)
            {
                return EncounterSpawner.SpawnEncounter(definition);
            }
            return room.SpawnEncounter(definition);
        }

        private void BreakInternalWall(string wallName)
        {
            // Every connection with a matching name is handled, not only the first.
            foreach (DungeonTileInternalConnection connection in GetComponentsInChildren<DungeonTileInternalConnection>(true))
            {
                if (connection.name != wallName)
                {
                    continue;
                }
                if (connection.IsInternalConnection && connection.RoomConnection != null)
                {
                    // GetLinkedRooms later reads the active room connection as a broken wall,
                    // while the wall object itself is hidden.
                    connection.RoomConnection.gameObject.SetActive(true);
                }
                connection.gameObject.SetActive(false);
                // Re-registering keeps the name in _brokenInternalWalls, so the next save writes
                // it again.
                RegisterBrokenInternalWall(connection.gameObject);
            }
        }
    }
}
