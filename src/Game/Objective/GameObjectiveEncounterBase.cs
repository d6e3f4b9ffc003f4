/*
 * Counts ended encounters whose entity passes the subclass's Matches test, and reports the
 * objective achieved once that count reaches the authored requirement; counting happens only while
 * the object is enabled.
 */
using Events;
using GameEntities;
using UnityEngine;

namespace Game.Objective
{
    /// <summary>
    /// An objective reached by ending encounters of matching entities a number of times.
    /// </summary>
    public abstract class GameObjectiveEncounterBase : GameObjective
    {
        /// <summary>
        /// With the default of 1, the first matching encounter end achieves the objective; with 3,
        /// it is the third one.
        /// </summary>
        [SerializeField] private int _requiredCount = 1;

        public abstract bool Matches(GameEntity gameEntity);

        public override bool Achieved()
        {
            return _progress >= _requiredCount;
        }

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
            if (Matches(eventData.EncounterController.EncounterGameEntity))
            {
                _progress++;
                Debug.Log($"GAME OBJECTIVE : {name} {_progress}/{_requiredCount}");
            }
        }
    }
}
