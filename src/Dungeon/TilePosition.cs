using Enums;

namespace Dungeon
{
    /// <summary>
    /// Where a tile stands on the board: its cell and its rotation. (-1, -1) is off the board.
    /// </summary>
    public struct TilePosition
    {
        public int x;
        public int y;
        public TileRotationEnum Rotation;

        public static TilePosition None => new TilePosition(-1, -1, TileRotationEnum.N);

        public TilePosition(int x, int y, TileRotationEnum rotation)
        {
            this.x = x;
            this.y = y;
            Rotation = rotation;
        }

        public override string ToString()
        {
            return "(" + x + "," + y + "," + Rotation + ")";
        }
    }
}
