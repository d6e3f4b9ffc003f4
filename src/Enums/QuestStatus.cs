/*
 * Quest status flags; the values start at 2, so the default 0 matches neither member.
 */
using System;

namespace Enums
{
    [Flags]
    public enum QuestStatus
    {
        Incomplete = 2,
        Completed = 4,
    }
}
