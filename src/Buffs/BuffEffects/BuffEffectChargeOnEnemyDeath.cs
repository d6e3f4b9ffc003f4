/*
 * Adds one charge to the owning buff whenever a combat encounter ends. It listens to the global
 * encounter-end event only while the component is enabled. With _defeatedOnly set, only endings
 * whose outcome carries the DEFEATED flag count.
 */
using Enums;
using Events;
using UnityEngine;

namespace Buffs.BuffEffects
{
    public class BuffEffectChargeOnEnemyDeath : BuffEffect
    {
        [Tooltip("Count only creatures that end defeated. Off (Death Promise) counts every combat end - today the "
            + "same thing, since a creature ends no other way; on (Soul Collector) states the rule, so a future "
            + "non-lethal end cannot start paying out.")]
        [SerializeField] private bool _defeatedOnly;

        private void OnEnable()
        {
            GameEventDispatcher.OnEncounterEnd += OnEncounterEnd;
        }

        private void OnDisable()
        {
            GameEventDispatcher.OnEncounterEnd -= OnEncounterEnd;
        }

        private void OnEncounterEnd(EncounterEndEvent eventData)
        {
            if (!eventData.IsCombat())
            {
                return;
            }

            // Bitmask test: an outcome without the DEFEATED bit returns before any charge is
            // added.
            if (_defeatedOnly && (eventData.EncounterOutcome & EncounterOutcome.DEFEATED) == 0)
            {
                return;
            }

            _controller.AddCharge(1);
        }
    }
}
