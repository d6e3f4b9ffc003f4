/*
 * Byte flags giving two connection bits per side; N1 | S2 is 33, and all eight bits make 255.
 */
namespace Enums
{
    [System.Flags]
    public enum TileConnectionsEnum : byte
    {
        NONE = 0,
        N1 = 1,
        N2 = 2,
        E1 = 4,
        E2 = 8,
        S1 = 16,
        S2 = 32,
        O1 = 64,//west
        O2 = 128,//west
    }
}
