using System;

namespace Enums
{
    /// <summary>
    /// Bit flags for game phases, so one mask can name several, e.g. COMBAT_TURN |
    /// BLOCKED_EXPLORATION is 24.
    /// </summary>
    [Flags]
    public enum GamePhaseEnum 
    {
        NONE = 0,
        SYSTEM = 1,
        DUNGEON_CARD_TURN = 2,
        DUNGEON_TILE_PLACEMENT = 4,
        COMBAT_TURN = 8,
        BLOCKED_EXPLORATION = 16,
        DUNGEON_TILE_INTERACTION = 32,
    }
}
