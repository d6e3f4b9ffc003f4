using System;

namespace Enums
{
    [Flags]
    public enum CardPlayRejectionReasonEnum
    {
        NONE = 0,
        WRONG_DRAGGING_STATE = 1,
        WRONG_GAME_PHASE = 2,
        RECENT_BOARD_DRAG = 4,
        NOT_APPLICABLE_ENTITY = 8, // mostly used to prevent dungeon cards on the gameboard
        CARD_COMPONENT_MISSING = 16,
        COMBAT_NOT_ONGOING = 32,
        TILE_IS_FREE = 64,
        INSUFFICIENT_RESOURCE = 128,
        INVALID_CAST_TARGET = 256,
        CUSTOM_LOGIC_DENIED = 512,
        PASSIVE_CARD = 1024, // Passive cards are rejected normally ; thus this flag should have no other value than 1024
        /// <summary>
        /// Combined mask 8 | 512 = 520; test with (reason &amp; NOT_FEEDBACK_WORTHY) != 0 to match
        /// either flag.
        /// </summary>
        NOT_FEEDBACK_WORTHY = CUSTOM_LOGIC_DENIED | NOT_APPLICABLE_ENTITY
    }
}
