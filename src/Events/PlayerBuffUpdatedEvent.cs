/*
 * Carries the player's buff list; the event holds the list passed in, so later changes to it show
 * through.
 */
using System.Collections.Generic;
using Buffs.BuffBehaviours;

namespace Events
{
    /// <summary>
    /// The player's buff list changed.
    /// </summary>
    public struct PlayerBuffUpdatedEvent
    {
        public List<BuffBehaviour> CurrentBuffs { get; }

        public PlayerBuffUpdatedEvent(List<BuffBehaviour> currentBuffs)
        {
            CurrentBuffs = currentBuffs;
        }
    }
}
