/*
 * Flags for interaction categories; ALL is 63, the OR of the six single bits from 1 to 32.
 */
using System;

namespace Enums 
{
    [Flags]
    public enum InteractionCategoryEnum
    {
        NONE = 0,
        PLAYER_HAND_CARD = 1,
        DUNGEON_CARD = 2,
        BACKPACK = 4,
        INVENTORY = 8,
        COMBAT_PANEL = 16,
        ENCOUNTER = 32,
        ALL = 63
    }
}
