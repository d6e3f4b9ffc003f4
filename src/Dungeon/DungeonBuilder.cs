/*
 * Copies a dungeon source's mode, size and tileset into a new definition and adds two unrotated
 * positionings in a fixed order, start first and exit second. The board controller relies on that
 * order: it seeds reachability from the first and places the second again when the board shifts.
 */
using UnityEngine;

namespace Dungeon
{
    /// <summary>
    /// Turns a dungeon source into the definition of the board to build.
    /// </summary>
    public class DungeonBuilder : MonoBehaviour
    {
        public DungeonDefinition Build(DungeonSource dungeonSource)
        {
            DungeonDefinition definition = new DungeonDefinition();
            definition.SetGameMode(dungeonSource.GameMode);
            definition.SetSizeX(dungeonSource.SizeX);
            definition.SetSizeY(dungeonSource.SizeY);
            definition.SetTileset(dungeonSource.Tileset);
            definition.AddTilePositioning(new DungeonTilePositioning
            {
                TilePrefab = dungeonSource.StartTilePrefab,
                Position = new Vector3(dungeonSource.StartX, 0, dungeonSource.StartY),
                Rotation = Quaternion.identity,
            });
            definition.AddTilePositioning(new DungeonTilePositioning
            {
                TilePrefab = dungeonSource.ExitTilePrefab,
                Position = new Vector3(dungeonSource.ExitX, 0, dungeonSource.ExitY),
                Rotation = Quaternion.identity,
            });
            Debug.Log("DUNGEON BUILDER : Built " + dungeonSource.name + " (" + dungeonSource.GameMode + ", " + dungeonSource.SizeX + "x" + dungeonSource.SizeY + ")");
            return definition;
        }
    }
}
