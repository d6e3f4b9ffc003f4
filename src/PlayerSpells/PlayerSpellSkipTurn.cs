/*
 * Card spell that grants action points, then raises a turn-skip request event carrying its own
 * card id, and is castable only during the dungeon card turn. Its visual shows the measured gain
 * with a translated turn-skipped label, on the spawned event or, without one, on the dragged card.
 */
using Cards;
using Cards.Upgrades;
using Combat;
using Managers;
using UnityEngine;

namespace PlayerSpells
{
    /// <summary>
    /// Recovers action points and asks to skip the rest of the player's card turn.
    /// </summary>
    public class PlayerSpellSkipTurn : PlayerSpell
    {
        private const string TurnSkippedLabel = "ui_turn_skipped";

        [SerializeField]
        [CardParameter("resource_gain", "ui_card_parameter_resource_gain", 0)]
        private int _actionPointsRecovered = 1;
        /// <summary>
        /// Set by CastLogic and read by SpawnEventPrefab, which Cast calls right after it.
        /// </summary>
        private int _lastAmountGained;

        public override bool CanBeCasted()
        {
            Game.GameContext gameContext = GlobalManager.GameContext;
            // Uses the visual-compliant game phase, and a missing GameContext makes the card
            // uncastable.
            return gameContext != null && gameContext.VisualCompliantGamePhaseEnum == Enums.GamePhaseEnum.DUNGEON_CARD_TURN;
        }

        public override void CastLogic()
        {
            Player.PlayerInstance player = GlobalManager.GameContext.PlayerInstance;
            int actionPointsBeforeGain = player.GetActionPoints();
            player.AddActionPoints(_actionPointsRecovered);
            // Measured as a difference so the displayed gain matches what AddActionPoints applied.
            _lastAmountGained = player.GetActionPoints() - actionPointsBeforeGain;
            Cards.CardDefinition cardDefinition;
            // Without a CardDefinition on this object the request carries CardId.NONE.
            Enums.CardId cardId = TryGetComponent(out cardDefinition)
                ? cardDefinition.CardId
                : Enums.CardId.NONE;
            // The skip is only requested through the event.
            Events.GameEventDispatcher.InvokeOnTurnSkipRequested(new Events.TurnSkipRequestedEvent(cardId));
        }

        protected override GameObject SpawnEventPrefab()
        {
            GameObject eventGameObject = base.SpawnEventPrefab();
            // The +x action point number with the turn-skipped text: on the spawned
            // event when there is one, else on the dragged card
            string turnSkippedText = GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(TurnSkippedLabel, 0);
            // The number on the spawned event is persistent; the fallback on the dragged card is
            // not.
            if (eventGameObject != null)
            {
                Helpers.DamageNumberHelper.SpawnActionPointNumber3D(eventGameObject.transform,
                    _lastAmountGained, persistentNumber: true, upperText: turnSkippedText);
            }
            else if (GlobalManager.DragController.DraggingObject != null)
            {
                Helpers.DamageNumberHelper.SpawnActionPointNumber3D(
                    GlobalManager.DragController.DraggingObject.transform, _lastAmountGained,
                    persistentNumber: false, upperText: turnSkippedText);
            }
            return eventGameObject;
        }
    }
}
