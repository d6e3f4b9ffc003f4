/*
 * Shows the generic tooltip for the hovered object. Pointer enter restarts a coroutine that waits
 * TooltipManager.HoverDelay in real time, then asks the generic controller to show this object's
 * Content. Exit and disable both stop a pending wait and hide the tooltip if this trigger showed
 * it. Content depends on the components present: a card's keyword explanations first, otherwise an
 * encounter's entity lines, otherwise null.
 */
using System.Collections;
using System.Collections.Generic;
using Cards;
using Encounters;
using GameEntities;
using Managers;
using UI.Hero;
using UI.Positioning;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.Tooltip
{
    /// <summary>
    /// Opens the generic tooltip after the hover delay while the pointer rests on this object:
    /// on a card, the card's keyword explanations; on an encounter of the board, its entity's name,
    /// description and live lines.
    /// </summary>
    public class TooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        private Coroutine _pending;
        /// <summary>
        /// Remembers the controller this trigger showed on, so Close hides only a tooltip this
        /// trigger opened.
        /// </summary>
        private TooltipController _shownOn;

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Stopping first keeps repeated enters from leaving two delays running.
            StopPending();
            _pending = StartCoroutine(ShowAfterDelay());
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Close();
        }

        private void OnDisable()
        {
            Close();
        }

        private IEnumerator ShowAfterDelay()
        {
            // A realtime wait ignores Time.timeScale, so the delay still passes while the game is
            // paused.
            yield return new WaitForSecondsRealtime(TooltipManager.HoverDelay);
            // Cleared before showing, so a later StopPending does not try to stop a finished
            // coroutine.
            _pending = null;
            TooltipController controller = TooltipManager.GetTooltipController(TooltipType.Generic);
            if (controller != null)
            {
                _shownOn = controller;
                controller.Show(this, Content(), GetComponent<UIAdaptivePositioning>());
            }
        }

        private string Content()
        {
            // All four conditions must hold for the card text; otherwise the encounter check runs
            // next.
            if (TryGetComponent(out CardUI card) && card.ExplainsKeywords && card.Definition != null
                && CardDescriptionComposer.HasKeywords(card.Definition))
            {
                return CardDescriptionComposer.ComposeKeywordExplanations(card.Definition);
            }
            if (TryGetComponent(out EncounterController encounter) && encounter.EncounterGameEntity.ShowTooltip)
            {
                return EntityContent(encounter);
            }
            return null;
        }

        private static string EntityContent(EncounterController encounter)
        {
            GameEntity entity = encounter.EncounterGameEntity;
            LocalizationManager localization = GlobalManager.LocalizationManager;
            // The name always comes first, then the description when it is set, then any lines the
            // encounter adds when it implements IGameEntityLiveDescription.
            var lines = new List<string> { localization.GetLocalizedStringOrDefault(entity.Name) };
            if (!string.IsNullOrEmpty(entity.Description))
            {
                lines.Add(localization.GetLocalizedStringOrDefault(entity.Description));
            }
            (encounter as IGameEntityLiveDescription)?.AppendLiveLines(lines);
            return string.Join("\n", lines);
        }

        private void Close()
        {
            StopPending();
            if (_shownOn != null)
            {
                // Hide receives this trigger, the same owner that was passed to Show.
                _shownOn.Hide(this);
                _shownOn = null;
            }
        }

        private void StopPending()
        {
            if (_pending != null)
            {
                StopCoroutine(_pending);
                _pending = null;
            }
        }
    }
}
