using UnityEngine;

namespace Dungeon
{
    /// <summary>
    /// Pans the board: centres it on its grid when a board is built; a modal dialog holds it still.
    /// </summary>
    public class DungeonBoardMovement : MonoBehaviour
    {
        private bool _movementEnabled = true;

        public bool MovementEnabled => _movementEnabled;

        public void Initialize(DungeonDefinition dungeonDefinition)
        {
            float halfWidth = (dungeonDefinition.SizeX - 1) * 0.5f * DungeonTiles.DungeonTileController.TileSize;
            float halfHeight = (dungeonDefinition.SizeY - 1) * 0.5f * DungeonTiles.DungeonTileController.TileSize;
            transform.localPosition = new Vector3(-halfWidth, 0, -halfHeight);
            _movementEnabled = true;
        }

        /// <summary>
        /// Moves the board by a delta in its plane, unless movement is held.
        /// </summary>
        public void Pan(Vector2 delta)
        {
            if (_movementEnabled)
            {
                transform.localPosition += new Vector3(delta.x, 0, delta.y);
            }
        }

        public void DisableMovement()
        {
            _movementEnabled = false;
        }

        public void EnableMovement()
        {
            _movementEnabled = true;
        }
    }
}
