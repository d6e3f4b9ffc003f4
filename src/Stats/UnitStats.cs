using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stats
{
    /// <summary>
    /// The stats of a combat unit. The serialized entries are its base values; a stat never set
    /// reads 0.
    /// </summary>
    [Serializable]
    public class UnitStats
    {
        [SerializeField] private List<StatEntry> _stats = new List<StatEntry>();

        public float GetValue(StatID id)
        {
            StatEntry entry = _stats.Find(e => e.Id == id);
            return entry != null ? entry.Value : 0f;
        }

        public void SetStat(StatID id, float value)
        {
            StatEntry entry = _stats.Find(e => e.Id == id);
            if (entry == null)
            {
                entry = new StatEntry { Id = id };
                _stats.Add(entry);
            }
            entry.Value = value;
        }
    }
}
