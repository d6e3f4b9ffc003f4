using Enums;
using Events;
using UnityEngine;

namespace Combat
{
    /// <summary>
    /// One hit. A class, so the handlers of the damage events change the same hit the caller
    /// reads back (Amount, Overkill).
    /// </summary>
    public class Damage
    {
        public DamageTypeEnum Type { get; }
        public int Amount { get; set; }
        public DamageEventSourceEnum Source { get; }
        public GameObject SourceObject { get; }
        /// <summary>The part of the hit beyond the target's HP, set once the hit is dealt.</summary>
        public int Overkill { get; set; }

        public Damage(DamageTypeEnum type, int amount, DamageEventSourceEnum source, GameObject sourceObject = null)
        {
            Type = type;
            Amount = amount;
            Source = source;
            SourceObject = sourceObject;
        }
    }
}
