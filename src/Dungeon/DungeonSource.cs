/*
 * Holds one dungeon's authored settings behind read-only properties, which DungeonBuilder copies
 * into a definition for the board to build from.
 */
using System.Collections.Generic;
using Cards;
using Enums;
using UnityEngine;
using Visual.DungeonTileVisual;

namespace Dungeon
{
    /// <summary>
    /// The authored layout of a dungeon: game mode, board size, tileset, the start and exit tiles with their cells, and
    /// its deck of tile and dungeon spell cards.
    /// </summary>
    [CreateAssetMenu(menuName = "Dungeon/Dungeon Source")]
    public class DungeonSource : ScriptableObject
    {
        [SerializeField] private GameModeEnum _gameMode = GameModeEnum.SINGLE;
        /// <summary>
        /// Min(1) keeps inspector sizes at one or more.
        /// </summary>
        [SerializeField, Min(1)] private int _sizeX = 5;
        [SerializeField, Min(1)] private int _sizeY = 5;
        [SerializeField] private DungeonTileset _tileset;
        [SerializeField] private GameObject _startTilePrefab;
        /// <summary>
        /// Start and exit are cell indices, not checked against the size here; the defaults put
        /// both in the middle column of a 5x5 board, start on row 0 and exit on row 4.
        /// </summary>
        [SerializeField] private int _startX = 2;
        [SerializeField] private int _startY;
        [Tooltip("The tile holding the exit, placed at build like the start tile.")]
        [SerializeField] private GameObject _exitTilePrefab;
        [SerializeField] private int _exitX = 2;
        [SerializeField] private int _exitY = 4;
        [Tooltip("The tile and dungeon spell cards of the dungeon deck.")]
        [SerializeField] private List<CardDefinition> _dungeonDeck = new List<CardDefinition>();

        public GameModeEnum GameMode => _gameMode;
        public int SizeX => _sizeX;
        public int SizeY => _sizeY;
        public DungeonTileset Tileset => _tileset;
        public GameObject StartTilePrefab => _startTilePrefab;
        public int StartX => _startX;
        public int StartY => _startY;
        public GameObject ExitTilePrefab => _exitTilePrefab;
        public int ExitX => _exitX;
        public int ExitY => _exitY;
        /// <summary>
        /// A read-only view of the list, so readers cannot change the authored deck through it.
        /// </summary>
        public IReadOnlyList<CardDefinition> DungeonDeck => _dungeonDeck;
    }
}
