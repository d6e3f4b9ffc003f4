namespace Events
{
    /// <summary>
    /// Raised when the player's action points change.
    /// </summary>
    public struct ActionPointChangeEvent
    {
        public int ActionPoints;
        public int MaxActionPoints;

        public ActionPointChangeEvent(int actionPoints, int maxActionPoints)
        {
            ActionPoints = actionPoints;
            MaxActionPoints = maxActionPoints;
        }
    }
}
