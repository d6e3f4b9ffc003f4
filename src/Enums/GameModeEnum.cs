/*
 * Game modes with power-of-two values equal to GameModeMask's, so a mode casts directly to its
 * mask bit.
 */
namespace Enums
{
    public enum GameModeEnum
    {
        SINGLE = 1,
        FLOORS = 2,
        INFINITE = 4,
    }
}
