using Encounters;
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
        [SerializeField] protected int _requiredCount = 1;

        public abstract bool Matches(GameEntity gameEntity);

        public override bool Achived()
        {
            return _progress >= _requiredCount;
        }

        protected virtual void OnEnable()
        {
            GameEventDispatcher.OnEncounterEnd += OnEncounterEnd;
        }

        protected virtual void OnDisable()
        {
            GameEventDispatcher.OnEncounterEnd -= OnEncounterEnd;
        }

        private void OnEncounterEnd(EncounterEndEvent eventData)
        {
            EncounterController encounterController = eventData.EncounterController;
            if (encounterController == null || !Matches(encounterController.EncounterGameEntity))
            {
                return;
            }

            _progress++;
            Debug.Log($"GAME OBJECTIVE : {name} {_progress}/{_requiredCount}");
        }
    }
}
