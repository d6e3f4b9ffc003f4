/*
 * Bit flags for damage types; MAGIC | FIRE is 18, and the default value 0 has no name.
 */
using System;

namespace Enums
{
    [Flags]
    public enum DamageTypeEnum
    {
        PHYSICAL = 1,
        MAGIC = 2,
        RANGED = 4,
        MELEE = 8,
        FIRE = 16,
        ICE = 32,
        LIGHTNING = 64,
        SOUL = 128,
    }
}
