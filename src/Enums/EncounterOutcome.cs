/*
 * Encounter outcome flags; WHILE_EXPLORING | DEFEATED is 3, so one value can record both the
 * context and the result.
 */
using System;

namespace Enums
{
    [Flags]
    public enum EncounterOutcome
    {
        NONE = 0,
        WHILE_EXPLORING = 1,
        DEFEATED = 2,
        WINNER = 4,
        WHILE_IN_EVENT = 8,
    }
}
