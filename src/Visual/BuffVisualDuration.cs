/*
 * Shows a buff's remaining turns in a text field. SetBehaviour must be called first: it subscribes
 * to the buff's turn starts and writes the current count. OnDestroy removes that subscription.
 */
using Buffs.BuffBehaviours;
using TMPro;
using UnityEngine;

namespace Visual
{
    /// <summary>
    /// On a buff's target effect: shows the turns the buff has left.
    /// </summary>
    public class BuffVisualDuration : MonoBehaviour
    {
        [SerializeField] private TMP_Text _durationText;

        private BuffBehaviour _buffBehaviour;

        public void SetBehaviour(BuffBehaviour buffBehaviour)
        {
            _buffBehaviour = buffBehaviour;
            _buffBehaviour.TurnStartEvent += OnBuffTurnStart;
            ShowRemainingTurns(_buffBehaviour.RemainingTurns);
        }

        private void OnBuffTurnStart(BuffTurnEvent eventData)
        {
            ShowRemainingTurns(eventData.RemainingTurns);
        }

        private void ShowRemainingTurns(int remainingTurns)
        {
            // A Duration of 0 or less leaves the text empty, whatever remainingTurns is.
            _durationText.SetText(_buffBehaviour.Duration > 0 ? remainingTurns.ToString() : string.Empty);
        }

        private void OnDestroy()
        {
            if (_buffBehaviour != null)
            {
                _buffBehaviour.TurnStartEvent -= OnBuffTurnStart;
            }
        }
    }
}
