using System.Collections.Generic;
using Encounters;
using UnityEngine;

namespace Combat
{
    /// <summary>
    /// Creatures brought to 0 HP wait here and die one after another, so a hit on several
    /// creatures reads as a chain of deaths.
    /// </summary>
    public class ChainDeathSequencer : MonoBehaviour
    {
        [SerializeField, Min(0f)] private float _secondsBetweenDeaths = 0.25f;

        private readonly Queue<EncounterControllerCombat> _pendingDeaths = new Queue<EncounterControllerCombat>();
        private float _nextDeathTime;

        public bool HasPendingDeaths => _pendingDeaths.Count > 0;

        public void Enqueue(EncounterControllerCombat encounterControllerCombat)
        {
            _pendingDeaths.Enqueue(encounterControllerCombat);
        }

        private void Update()
        {
            if (_pendingDeaths.Count == 0 || Time.time < _nextDeathTime)
            {
                return;
            }

            EncounterControllerCombat dying = _pendingDeaths.Dequeue();
            _nextDeathTime = Time.time + _secondsBetweenDeaths;
            // A creature destroyed while waiting has nothing left to resolve.
            if (dying != null)
            {
                dying.ResolveDeath();
            }
        }
    }
}
