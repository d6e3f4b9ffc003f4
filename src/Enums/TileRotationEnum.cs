/*
 * Tile rotations 0 to 3 in compass order, so (value + 1) % 4 gives the next.
 */
namespace Enums
{
    public enum TileRotationEnum
    {
        N = 0,
        E = 1,
        S = 2,
        W = 3,
    }
}
