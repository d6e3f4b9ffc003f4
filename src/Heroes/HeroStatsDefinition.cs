using System;
using System.Collections.Generic;
using Stats;

namespace Heroes
{
    /// <summary>
    /// A hero's base stats, one value per StatID it sets.
    /// </summary>
    [Serializable]
    public class HeroStatsDefinition
    {
        public List<StatValue> Values = new List<StatValue>();

        /// <returns>The value set for the stat, or 0 when the hero sets none.</returns>
        public int GetStatValue(StatID statId)
        {
            return Values.Find(stat => stat.Stat == statId).Value;
        }

        [Serializable]
        public struct StatValue
        {
            public StatID Stat;
            public int Value;
        }
    }
}
