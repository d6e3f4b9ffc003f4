using UnityEngine;

namespace Game.Experience
{
    /// <summary>
    /// How much of a run's experience reaches the guild.
    /// </summary>
    public static class ExperienceTransfer
    {
        /// <summary>
        /// 100 for a tier of 0, a missing table, or a Prestige level at or below the tier; else
        /// the table's percent for the levels above the tier.
        /// </summary>
        public static int ResolvePercent(ExperienceTransferTable table, int prestigeLevel, int tier)
        {
            if (table == null || tier <= 0)
            {
                return 100;
            }

            return table.GetPercent(prestigeLevel - tier);
        }

        /// <summary>
        /// The experience kept, rounded down: 40 at 50% gives 20.
        /// </summary>
        public static int Apply(int experience, int percent)
        {
            return Mathf.Max(0, experience) * Mathf.Clamp(percent, 0, 100) / 100;
        }
    }
}
