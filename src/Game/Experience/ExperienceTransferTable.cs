using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Experience
{
    /// <summary>
    /// The percent of run experience the guild keeps when its Prestige is above the dungeon's tier:
    /// element 0 for one level above, element 1 for two, and so on; the last element holds beyond.
    /// </summary>
    [Serializable]
    public class ExperienceTransferTable
    {
        [SerializeField] private List<int> _percentByLevelsAboveTier = new List<int> { 75, 50, 25 };

        public int GetPercent(int levelsAboveTier)
        {
            if (levelsAboveTier <= 0)
            {
                return 100;
            }

            int index = Mathf.Min(levelsAboveTier, _percentByLevelsAboveTier.Count) - 1;
            return _percentByLevelsAboveTier[index];
        }
    }
}
