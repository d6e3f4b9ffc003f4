namespace Enums
{
    // Choice of actions for interactions and dialogues
    public enum ActionEnum
    {
        NONE,
        ABORT_DRAGGING,               // 1
        PICKUP,                       // 2
        /// <summary>
        /// PLAY_CARD is 4 and 3 is skipped, so the values are not contiguous.
        /// </summary>
        PLAY_CARD = 4,
    }
}
