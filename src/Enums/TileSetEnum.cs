/*
 * Tile sets, with Base as the default value 0.
 */
namespace Enums 
{
    public enum TileSetEnum 
    {
        Base = 0,
        DungeonSimple = 1,
        FantasticDungeon = 2,
    }
}
