using UnityEngine;

namespace Dungeon
{
    /// <summary>
    /// Pans the board: centres it on its grid when a board is built; a modal dialog holds it still.
    /// </summary>
    public class DungeonBoardMovement : MonoBehaviour
    {
        public void Initialize(DungeonDefinition dungeonDefinition)
        {
            float halfWidth = (dungeonDefinition.SizeX - 1) * 0.5f * DungeonTiles.DungeonTileController.TileSize;
            float halfHeight = (dungeonDefinition.SizeY - 1) * 0.5f * DungeonTiles.DungeonTileController.TileSize;
            transform.localPosition = new Vector3(-halfWidth, 0, -halfHeight);
        }

        public void DisableMovement()
        {
            enabled = false;
        }

        public void EnableMovement()
        {
            enabled = true;
        }
    }
}
