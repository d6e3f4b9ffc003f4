/*
 * Bit flags for item tags; RESOURCE | NOT_SELLABLE is 17.
 */
using System;

namespace Enums
{
    [Flags]
    public enum ItemTagEnum
    {
        RESOURCE = 1,
        PRESTIGE = 2,
        EQUIPMENT = 4,
        ARTIFACT = 8,
        NOT_SELLABLE = 16,
        MISSION = 32
    }
}
