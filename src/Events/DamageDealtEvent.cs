using Combat;
using UnityEngine;

namespace Events
{
    /// <summary>
    /// A hit that has been dealt. TargetUnit is the player's object or the creature's entity object.
    /// </summary>
    public struct DamageDealtEvent
    {
        public GameObject TargetUnit { get; }
        public bool TargetIsPlayer { get; }
        public Damage Damage { get; }

        public DamageDealtEvent(GameObject targetUnit, bool targetIsPlayer, Damage damage)
        {
            TargetUnit = targetUnit;
            TargetIsPlayer = targetIsPlayer;
            Damage = damage;
        }
    }
}
