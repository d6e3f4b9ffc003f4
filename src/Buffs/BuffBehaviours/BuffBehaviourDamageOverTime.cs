/*
 * Damages the target by a fixed amount of one type at each turn start from the first-tick turn
 * onward. It expires itself on its last tick. The bubble and ring count remaining ticks instead of
 * turns of duration.
 */
using UnityEngine;

namespace Buffs.BuffBehaviours
{
    public class BuffBehaviourDamageOverTime : BuffBehaviour
    {
        [SerializeField] private Enums.DamageTypeEnum _damageType = Enums.DamageTypeEnum.PHYSICAL;

        [Min(1), Tooltip("Turns after the one it was applied in before the first tick. Part of the duration, not added to it.")]
        [SerializeField]
        private int _firstTickTurn = 1;
        /// <summary>
        /// Example: a duration of 4 with the first tick at 1 gives 3 ticks. This shows 3 at
        /// internal turn 0, 2 at turn 1, and 0 at turn 3.
        /// </summary>
        public override int TurnsLeftToShow => Mathf.Clamp(_duration - 1 - CurrentInternalTurn, 0, TickCount);

        /// <summary>Ticks the DOT deals over its duration: _duration minus the turns before the first tick.</summary>
        int TickCount => Mathf.Max(0, _duration - _firstTickTurn);

        public override bool TryGetCounter(out int total, out int remaining)
        {
            total = TickCount;
            remaining = TurnsLeftToShow;
            return total > 0;
        }

        public override void OnApply()
        {
            // The first hit happens at the start of _firstTickTurn.
        }

        public override void OnTurnStart()
        {
            // No tick happens before the first-tick turn.
            if (CurrentInternalTurn < _firstTickTurn) return;

            if (_primaryAmount > 0)
            {
                _buffTarget.Damage(this, _damageType, _primaryAmount);
                EmitMessage("-" + _primaryAmount);
            }

            // The last tick comes at internal turn _duration - 1. The buff is marked expired right
            // after it, and removal follows a second later.
            if (_duration > 0 && CurrentInternalTurn >= _duration - 1)
            {
                ExpireMe();
            }
        }
    }

}
