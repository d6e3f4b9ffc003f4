using UnityEngine;

namespace Encounters.TriggerRequirements
{
    /// <summary>
    /// IsMet is not always a pure check. The spend-resource subclass charges the player when it
    /// passes, so call it once per trigger attempt.
    /// </summary>
    public abstract class TriggerRequirement : MonoBehaviour
    {
        /// <summary>
        /// Whether the encounter is allowed to trigger.
        /// </summary>
        public abstract bool IsMet(EncounterController encounterController, bool onExploration);

        /// <summary>
        /// Spawns the GameEvent held by the encounter's GameEventReference.GameEventPrefabOnFail
        /// above the encounter, carrying the popup message. Fails silently when the
        /// encounter has no GameEventReference or the reference has no fail prefab assigned.
        /// </summary>
        public static void SpawnFailFeedback(EncounterController encounterController, string message)
        {
            // Each guard returns quietly, so a popup that can't be shown never stops the refusal
            // from going through.
            var encounterGameEntity = encounterController != null ? encounterController.EncounterGameEntity : null;
            if (encounterGameEntity == null)
            {
                return;
            }

            if (!encounterGameEntity.TryGetComponent(out GameEvents.GameEventReference gameEventReference))
            {
                return;
            }

            if (gameEventReference.GameEventPrefabOnFail == null)
            {
                return;
            }

            var gameEvent = GameEvents.GameEventManager.SpawnGameEvent(
                gameEventReference.GameEventPrefabOnFail,
                encounterGameEntity.transform.parent,
                encounterGameEntity.gameObject);
            // The message is anchored at the encounter entity, not at the spawned event.
            Helpers.DamageNumberHelper.SpawnDamageNumber(gameEvent, message, encounterGameEntity.transform);
        }
    }
}
