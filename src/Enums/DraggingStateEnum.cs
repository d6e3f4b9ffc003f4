/*
 * Flags for dragging state; NO | YES is 3, a mask that matches either state.
 */
using System;

namespace Enums
{
    [Flags]
    public enum DraggingStateEnum
    {
        NO = 1,
        YES = 2,
    }
}
