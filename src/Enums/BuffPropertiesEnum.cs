/*
 * Bit flags for buff properties; they combine, e.g. NEGATIVE | AFFLICTION is 5.
 */
using System;

namespace Enums
{
    // Properties for buffs
    [Flags]
    public enum BuffPropertiesEnum
    {
        NONE = 0,
        NEGATIVE = 1,
        AFFECTS_NON_LIVINGS = 2,
        AFFLICTION = 4,
    }
}
