namespace Stats
{
    /// <summary>
    /// Builds a unit's running stats from its base values and its level.
    /// </summary>
    public static class UnitStatsBuillder
    {
        /// <summary>
        /// HP_MAX is HP_BASE times the level; HP and armor start full.
        /// </summary>
        public static void BuildByLevel(UnitStats unitStats, int level)
        {
            unitStats.SetStat(StatID.HP_MAX, unitStats.GetValue(StatID.HP_BASE) * UnityEngine.Mathf.Max(1, level));
            unitStats.SetStat(StatID.HP_CURRENT, unitStats.GetValue(StatID.HP_MAX));
            unitStats.SetStat(StatID.ARMOR_CURRENT, unitStats.GetValue(StatID.ARMOR_MAX));
        }
    }
}
