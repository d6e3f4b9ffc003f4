using Encounters;
using Managers;
using UnityEngine;
using Helpers;
using DG.Tweening;
using Cards;

namespace PlayerSpells
{
    /// <summary>
    /// Base class for player spells triggered from cards
    /// A player spell is a component placed on a card prefab
    /// </summary>
    public abstract class PlayerSpell : MonoBehaviour
    {
        [SerializeField]
        protected GameObject _gameEventPrefab;
        [SerializeField]
        protected GameObject _targetGameEventPrefab;

        /// <summary>
        /// Decides whether the card may be played.
        /// </summary>
        public abstract bool  CanBeCasted();

        /// <summary>
        /// Gives the value shown in the card description, if the spell has one
        /// </summary>
        public virtual bool TryGetDescriptionVariable(bool useLiveValue, out CardDescriptionVariable descriptionVariable)
        {
            descriptionVariable = default;
            return false;
        }

        public abstract void CastLogic();

        /// <summary>
        /// The cast logic runs before the event spawns, so SpawnEventPrefab overrides can show
        /// values stored by CastLogic.
        /// </summary>
        public void Cast()
        {
            CastLogic();
            SpawnEventPrefab();
        }

        protected virtual GameObject SpawnEventPrefab()
        {
            if (_gameEventPrefab == null)
            {
                return null;
            }
            GameObject spawnedEventPrefab = Instantiate(_gameEventPrefab);
            // Places the event at the dragged card, so DraggingObject must still be set when Cast
            // runs.
            spawnedEventPrefab.transform.position = GlobalManager
                .DragController.DraggingObject.transform.position;
            LayerHelper.MoveToCardTable(spawnedEventPrefab);
            return spawnedEventPrefab;
        }

        /// <summary>
        /// Parents the target event to the encounter's room, just above the encounter entity.
        /// Nothing spawns when no target prefab is set.
        /// </summary>
        protected void SpawnEventPrefab(EncounterController encounterController)
        {
            if (_targetGameEventPrefab != null)
            {
                GameObject targetGameObject = Instantiate(_targetGameEventPrefab, encounterController.ParentDungeonTileRoom.transform);
                targetGameObject.transform.position = encounterController.EncounterGameEntity.transform.position+Vector3.up*0.1f;
            }
        }
    }
}
