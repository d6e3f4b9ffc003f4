/*
 * Actions that a game event state runs on its parent object when their phase comes up.
 */
using UnityEngine;

namespace GameEvents.EventStates
{
    public abstract class GameEventAction : MonoBehaviour
    {
        [SerializeField]
        protected GameEventPhaseEnum _phase;

        public GameEventPhaseEnum Phase => _phase;

        public abstract void Execute(GameObject parentGameObject);
    }
}
