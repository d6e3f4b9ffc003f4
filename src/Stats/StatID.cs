namespace Stats
{
    /// <summary>
    /// The numbers a combat unit carries in its UnitStats.
    /// </summary>
    public enum StatID
    {
        HP_BASE = 1,
        HP_MAX = 2,
        HP_CURRENT = 3,
        ARMOR_MAX = 4,
        ARMOR_CURRENT = 5,
        ACTION_POINT_MAX = 6,
        ATTACK = 7
    }
}
