/*
 * Base class for a card's spell component. Subclasses say whether they may be cast with
 * CanBeCasted and do their work in CastLogic. Cast is the entry point: it checks the dead-target
 * flag and then hands over to CastLogic. CanBePlayed and TryGetDescriptionVariable have permissive
 * or empty defaults that subclasses can override. SpawnEventPrefab is the shared helper that
 * places a visual event at the target.
 */
using Cards;
using Encounters;
using UnityEngine;

namespace CombatSpells
{
    public abstract class CombatSpell : MonoBehaviour
    {
        [SerializeField] protected GameObject _gameEventPrefab;
        [SerializeField] protected bool _actOnlyIfTargetIsDead = false;
        /// <summary>
        /// Stored by SetCardController; nothing in this base class reads it.
        /// </summary>
        protected Card _cardController;
        
        public abstract bool CanBeCasted(EncounterControllerCombat combatController);
        public abstract void CastLogic(Card cardController, EncounterControllerCombat combatController);

        public virtual bool CanBePlayed()
        {
            return true;
        }

        /// <summary>
        /// The default publishes no variable and returns false. Spells that show a number in their
        /// description override this.
        /// </summary>
        public virtual bool TryGetDescriptionVariable(bool useLiveValue, out CardDescriptionVariable descriptionVariable)
        {
            descriptionVariable = default;
            return false;
        }

        public void SetCardController(Card cardController)
        {
            _cardController = cardController;
        }
        
        public void Cast(Card cardController, EncounterControllerCombat combatController)
        {
            // With the flag set, a living target makes the cast do nothing, so CastLogic runs only
            // against a dead target. With the flag off, every call reaches CastLogic.
            if (_actOnlyIfTargetIsDead && combatController.IsAlive)
            {
                return;
            }
            
            CastLogic(cardController, combatController);
        }

        protected void SpawnEventPrefab(EncounterController encounterController)
        {
            if (_gameEventPrefab != null)
            {
                var spawnedEvent = Instantiate(_gameEventPrefab, encounterController.ParentDungeonTileRoom.transform);
                // The event is parented to the encounter's room and sits 0.1 units above the
                // encounter entity.
                spawnedEvent.transform.position = encounterController.EncounterGameEntity.transform.position + Vector3.up * 0.1f;
            }
        }
    }
}
