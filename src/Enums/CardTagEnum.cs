/*
 * Bit flags tagging cards; COMBO | SNAP is 5, and no member has the value 0, so the default
 * matches no tag.
 */
using System;

namespace Enums
{
    [Flags]
    public enum CardTagEnum
    {
        COMBO = 1,
        AFFLICTION = 2,
        SNAP = 4,
        SACRIFICE = 8,
        SPROUT = 16,
        POWER = 32,
        DEMON = 64,
        
    }
}
