using Enums;

namespace Helpers
{
    /// <summary>
    /// Rotates tile connection masks: two bits per side in the order N, E, S, O, so a quarter turn shifts two bits.
    /// </summary>
    public static class ConnectionHelper
    {
        public static TileConnectionsEnum FromRelativeToAbsolute(TileConnectionsEnum side, TileRotationEnum rotation)
        {
            return Rotate(side, (int)rotation);
        }

        public static TileConnectionsEnum FromAbsoluteToRelative(TileConnectionsEnum side, TileRotationEnum rotation)
        {
            return Rotate(side, 4 - (int)rotation);
        }

        /// <summary>
        /// The slot facing each given slot on the neighbouring tile: N1 faces S2, N2 faces S1, E1 faces O2...
        /// </summary>
        public static TileConnectionsEnum Opposite(TileConnectionsEnum sides)
        {
            int result = 0;
            for (int bit = 0; bit < 8; bit++)
            {
                if (((int)sides & (1 << bit)) == 0)
                {
                    continue;
                }
                int side = bit / 2;
                int half = bit % 2;
                result |= 1 << (((side + 2) % 4) * 2 + (1 - half));
            }
            return (TileConnectionsEnum)result;
        }

        /// <summary>
        /// The side index (0 N, 1 E, 2 S, 3 O) of the first slot set in the mask, or -1 for NONE.
        /// </summary>
        public static int SideIndex(TileConnectionsEnum side)
        {
            for (int bit = 0; bit < 8; bit++)
            {
                if (((int)side & (1 << bit)) != 0)
                {
                    return bit / 2;
                }
            }
            return -1;
        }

        private static TileConnectionsEnum Rotate(TileConnectionsEnum side, int quarterTurns)
        {
            int shift = (quarterTurns % 4) * 2;
            int value = (int)side;
            return (TileConnectionsEnum)(((value << shift) | (value >> (8 - shift))) & 0xFF);
        }
    }
}
