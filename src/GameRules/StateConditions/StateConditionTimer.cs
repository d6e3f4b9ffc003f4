/*
 * A condition that is met once a duration, scaled by the animation speed preset, has elapsed since
 * the state was entered.
 */
using Settings;
using UnityEngine;

namespace GameRules.StateConditions
{
    public class StateConditionTimer : StateCondition
    {
        [SerializeField] private float _duration;
        [Tooltip("Which wait of the animation speed preset this timer is. NONE keeps the authored duration whatever the preset.")]
        [SerializeField] private AnimationSpeedCategory _speedCategory;

        /// <summary>
        /// Starts at float.MaxValue so IsMet stays false until OnStateEnter sets a real end time.
        /// </summary>
        private float _timeEnd = float.MaxValue;

        public override void OnStateEnter()
        {
            // Scaled once on entry, so cutting speed mid wait leaves the running timer alone.
            _timeEnd = Time.time + AnimationSpeed.Scale(_speedCategory, _duration);
        }

        public override bool IsMet()
        {
            return Time.time >= _timeEnd;
        }
    }
}
