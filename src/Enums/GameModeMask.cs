using System;

namespace Enums
{
    /// <summary>
    /// Flag form of the game modes; SINGLE | INFINITE is 5, a mask covering both.
    /// </summary>
    [Flags]
    public enum GameModeMask
    {
        SINGLE = 1,
        FLOORS = 2,
        INFINITE = 4,
    }
}
