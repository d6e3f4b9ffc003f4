using Game.Save;
using Managers;
using UnityEngine;

namespace DecksOfCards
{
    /// <summary>
    /// Scene level coordinator of the dungeon board: builds a fresh board for each level, or rebuilds the board of
    /// a snapshot on reconnect.
    /// </summary>
    public class DungeonBoardManager : MonoBehaviour
    {

        [SerializeField] private Dungeon.DungeonBoardController _dungeonBoardController;
        [SerializeField] private Dungeon.DungeonBoardMovement _dungeonBoardMovement;

        /// <summary>
        /// The board's dungeon grid, read by the outside world in place of borrowing the controller.
        /// </summary>
        public Dungeon.DungeonGrid GetDungeonGrid()
        {
            return _dungeonBoardController.DungeonGrid;
        }

        /// <summary>
        /// Builds a fresh board for a new run or level.
        /// </summary>
        ///
        /// <remarks>
        /// <paramref name="dungeonSource"/> is handed to the dungeon builder, which builds the definition both the board
        /// controller and the board movement are initialized with.
        /// </remarks>
        public void Initialize(Dungeon.DungeonSource dungeonSource)
        {
            // A single built definition is shared by the controller and the movement, so both work
            // on the same board.
            Dungeon.DungeonDefinition dungeonDefinition = GlobalManager.DungeonBuilder.Build(dungeonSource);
            _dungeonBoardController.Initialize(dungeonDefinition);
            _dungeonBoardMovement.Initialize(dungeonDefinition);
        }

        /// <summary>
        /// Rebuilds the board of a snapshot on reconnection: the snapshot's grid sizes with the current game mode.
        /// </summary>
        public void InitializeFromSnapshot(BoardSnapshot boardSnapshot)
        {
            // No builder is used here. The definition carries only the game mode and the grid
            // sizes.
            Dungeon.DungeonDefinition dungeonDefinition = new Dungeon.DungeonDefinition();
            // The game mode comes from the current context, not from the snapshot.
            dungeonDefinition.SetGameMode(GlobalManager.GameContext.GameMode);
            dungeonDefinition.SetSizeX(boardSnapshot.GridSizeX);
            dungeonDefinition.SetSizeY(boardSnapshot.GridSizeY);
            // The controller restores from the full snapshot, while the movement only gets the
            // bare definition.
            _dungeonBoardController.InitializeFromSnapshot(boardSnapshot);
            _dungeonBoardMovement.Initialize(dungeonDefinition);
        }

        /// <summary>
        /// Shuts the board controller down.
        /// </summary>
        public void ShutDown()
        {
            _dungeonBoardController.ShutDown();
        }
    }
}
