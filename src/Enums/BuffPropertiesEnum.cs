using System;

namespace Enums
{
    // Properties for buffs
    [Flags]
    public enum BuffPropertiesEnum
    {
        /// <summary>
        /// There is no zero member, so an empty combination prints as 0.
        /// </summary>
        NEGATIVE = 1,
        AFFECTS_NON_LIVINGS = 2,
        AFFLICTION = 4,
    }
}
