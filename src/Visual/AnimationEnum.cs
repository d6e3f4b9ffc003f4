namespace Visual
{
    /// <summary>
    /// The entity animations an event state can play.
    /// </summary>
    public enum AnimationEnum
    {
        IDLE = 0,
        ATTACK = 1,
        HIT = 2,
        DEATH = 3,
    }
}
