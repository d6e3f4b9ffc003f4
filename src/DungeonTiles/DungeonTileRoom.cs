using System.Collections.Generic;
using Encounters;
using Enums;
using UnityEngine;
using Visual.DungeonTileVisual;

namespace DungeonTiles
{
    /// <summary>
    /// One room of a dungeon tile: the side slots it owns, its encounters, and whether exploration reached it.
    /// Its RenderObject holds the tile element placeholders (floor, walls, openings) the tileset replaces.
    /// </summary>
    public class DungeonTileRoom : MonoBehaviour
    {
        [SerializeField] private GameObject _renderObject;

        private DungeonTileController _dungeonTileController;
        private readonly List<EncounterController> _encounterControllerList = new List<EncounterController>();
        private TileConnectionsEnum _sideSlots = TileConnectionsEnum.NONE;
        private TileConnectionsEnum _openSlots = TileConnectionsEnum.NONE;
        private bool _reachable;
        private bool _explored;

        public DungeonTileController DungeonTileController => _dungeonTileController;
        public GameObject RenderObject => _renderObject;
        public List<EncounterController> EncounterControllerList => _encounterControllerList;
        public bool Reachable => _reachable;
        public bool Explored => _explored;

        /// <summary>The side slots (relative to the tile) this room touches, walls included.</summary>
        public TileConnectionsEnum SideSlots => _sideSlots;

        /// <summary>The side slots of this room that the tile prefab builds as openings.</summary>
        public TileConnectionsEnum InitialOpenSlots => _openSlots;

        /// <summary>
        /// Collects the room's encounters and reads its side slots from the pieces under its RenderObject.
        /// </summary>
        public void Init(DungeonTileController dungeonTileController)
        {
            _dungeonTileController = dungeonTileController;

            _encounterControllerList.Clear();
            foreach (EncounterController encounterController in GetComponentsInChildren<EncounterController>(true))
            {
                _encounterControllerList.Add(encounterController);
                encounterController.SetParentDungeonTileRoom(this);
            }

            _sideSlots = TileConnectionsEnum.NONE;
            _openSlots = TileConnectionsEnum.NONE;
            foreach (DungeonTileSideConnection connection in RenderObject.GetComponentsInChildren<DungeonTileSideConnection>(true))
            {
                connection.EvaluateSideConnection();
                if (!connection.IsSideConnection)
                {
                    continue;
                }
                _sideSlots |= connection.RelativeConnectionSide;
                if (connection.TryGetComponent(out DungeonTileElementType elementType) && elementType.Type == TileElementEnum.OPEN_CONNECTION)
                {
                    _openSlots |= connection.RelativeConnectionSide;
                }
            }
        }

        public void SetReachable(bool reachable)
        {
            _reachable = reachable;
        }

        public void SetExplored(bool explored)
        {
            _explored = explored;
        }

        /// <summary>
        /// Spawns an encounter of the definition at its spawner object and makes it one of this room's encounters.
        /// </summary>
        public EncounterController SpawnEncounter(EncounterDefinition encounterDefinition)
        {
            EncounterController encounterController = EncounterSpawner.SpawnEncounter(encounterDefinition);
            _encounterControllerList.Add(encounterController);
            encounterController.SetParentDungeonTileRoom(this);
            return encounterController;
        }

        /// <summary>
        /// True while a live encounter of the room keeps it from linking to other tiles.
        /// </summary>
        public bool BlocksExternalConnections()
        {
            return _encounterControllerList.Exists(encounter => encounter != null && encounter.BlocksExternalConnections());
        }

        /// <summary>
        /// True while a live encounter of the room keeps it from linking to the other rooms of its tile.
        /// </summary>
        public bool BlocksInternalConnections()
        {
            return _encounterControllerList.Exists(encounter => encounter != null && !encounter.Terminated && encounter.BlocksInternalConnections);
        }

        /// <summary>
        /// True while a live encounter of the room stops exploration there.
        /// </summary>
        public bool BlocksExploration()
        {
            return _encounterControllerList.Exists(encounter => encounter != null && encounter.BlocksExploration());
        }
    }
}
