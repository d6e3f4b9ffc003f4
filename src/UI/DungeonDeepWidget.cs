/*
 * Displays GameContext.DungeonShiftCount as the depth number.
 */
using Enums;
using Events;
using Managers;
using TMPro;
using UnityEngine;

namespace UI
{
    // Shows how deep the current infinite-dungeon run has gone, refreshed at each turn start.
    public class DungeonDeepWidget : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _valueText;

        private void Awake()
        {
            // Subscribed from Awake until OnDestroy, so the text also refreshes while the widget
            // is disabled, and OnEnable redraws it whenever the widget is shown.
            GameEventDispatcher.OnTurnStart += OnTurnStartEvent;
        }

        private void OnDestroy()
        {
            GameEventDispatcher.OnTurnStart -= OnTurnStartEvent;
        }

        private void OnEnable()
        {
            UpdateDungeonDeepText();
        }

        private void OnTurnStartEvent(TurnStartEvent eventData)
        {
            UpdateDungeonDeepText();
        }

        private void UpdateDungeonDeepText()
        {
            int depth = GlobalManager.GameContext.DungeonShiftCount;

            _valueText.text = depth.ToString();
        }

    }
}
