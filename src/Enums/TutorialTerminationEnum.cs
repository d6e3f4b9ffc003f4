namespace Enums
{
    /// <summary>
    /// COMPLETED is 0, so a default termination reads as completed.
    /// </summary>
    public enum TutorialTerminationEnum
    {
        COMPLETED,  // when the tutorial is completed normally
        SKIPPED,    // used to skip to the tutorial (the next one)
        FORCED,     // used to stop immediately the tutorial
    }
}
