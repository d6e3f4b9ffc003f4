/*
 * Flags for which side died; both dying gives ATTACKER_DEAD | DEFENDER_DEAD, which is 3.
 */
using System;

namespace Enums
{
    [Flags]
    public enum CombatOutcomeEnum
    {
        NONE = 0,
        ATTACKER_DEAD = 1,
        DEFENDER_DEAD = 2,
    }
}
