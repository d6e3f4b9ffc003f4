/*
 * Tracks which game event controllers are running and how many of them block interaction, and
 * spawns event prefabs. Controllers add and remove themselves, and the manager only counts them,
 * so interaction is allowed exactly when no inhibiting controller is registered. Each change
 * pushes the running count to the debug overlay when one exists.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameEvents
{
    public class GameEventManager : MonoBehaviour
    {
        private List<GameEventController> _activeGameEventList = new List<GameEventController>();

        private int _interactionInhibitingEventsCount = 0;

        public bool ThereAreOngoingGameEvents() => _activeGameEventList.Count > 0;

        public bool InteractionIsAllowed() => _interactionInhibitingEventsCount == 0;

        public static GameObject SpawnGameEvent(GameObject gameEventPrefab, Transform parent, GameObject eventTriggeringObject)
        {
            // Instantiate runs the new controller's Awake, which may already register it, but not
            // its Start, so the parent object set below is in place before the first state enters.
            GameObject gameEvent = Instantiate(gameEventPrefab, parent);

            Debug.Log($"GAME EVENT MANAGER : Spawned Game Event '{gameEventPrefab.name}'");

            // So the event can park the object that opened it once it ends.
            if (gameEvent.TryGetComponent(out GameEventController controller))
            {
                controller.SetParentGameObject(eventTriggeringObject);
            }

            return gameEvent;
        }

        public void AddGameEvent(GameEventController gameEventController)
        {
            _activeGameEventList.Add(gameEventController);

            if (gameEventController.InhibitsInteraction)
            {
                _interactionInhibitingEventsCount++;
            }

            UpdateDebugInfo();
        }

        public void RemoveGameEvent(GameEventController gameEventController)
        {
            _activeGameEventList.Remove(gameEventController);

            // The flag is read again here, so a controller counted on add is uncounted on remove.
            if (gameEventController.InhibitsInteraction)
            {
                _interactionInhibitingEventsCount--;
            }

            UpdateDebugInfo();
        }

        private void UpdateDebugInfo()
        {
            var debugOverlayController = Managers.GlobalManager.DebugOverlayController;
            if (debugOverlayController != null)
            {
                debugOverlayController.UpdateDebugInfo("GameEvents", _activeGameEventList.Count.ToString());
            }
        }
    }
}
