using Cards;
using Enums;
using Game;
using Managers;
using UnityEngine;

namespace Interaction.Actions
{
    /// <summary>
    /// Decides whether its card may be picked up and played: a run going on, a phase the card is
    /// played in, no other drag, the card's own rule and enough resource to pay.
    /// </summary>
    public class ActionPickupCard : MonoBehaviour
    {
        [SerializeField] private Card _card;
        [Tooltip("The phases the card may be played in.")]
        [SerializeField] private GamePhaseEnum _allowedPhases =
            GamePhaseEnum.DUNGEON_CARD_TURN | GamePhaseEnum.COMBAT_TURN | GamePhaseEnum.BLOCKED_EXPLORATION;

        public bool IsPlayableLogic(GameContext context, GamePhaseEnum gamePhase)
        {
            return GetRejectionReason(context, gamePhase, DraggingStateEnum.NO | DraggingStateEnum.YES) == CardPlayRejectionReasonEnum.NONE;
        }

        /// <summary>
        /// Why the card cannot be played now; NONE when it can. Only a drag state in
        /// <paramref name="acceptedDragStates"/> is accepted.
        /// </summary>
        private CardPlayRejectionReasonEnum GetRejectionReason(GameContext context, GamePhaseEnum gamePhase, DraggingStateEnum acceptedDragStates)
        {
            CardPlayRejectionReasonEnum reason = CardPlayRejectionReasonEnum.NONE;
            if (_card.Definition == null)
            {
                return CardPlayRejectionReasonEnum.CARD_COMPONENT_MISSING;
            }

            if (_card is PassiveCard)
            {
                return CardPlayRejectionReasonEnum.PASSIVE_CARD;
            }

            if (!context.GameIsInitialized || (gamePhase & _allowedPhases) == 0)
            {
                reason |= CardPlayRejectionReasonEnum.WRONG_GAME_PHASE;
            }

            DraggingStateEnum dragState = context.IsDraggingOngoing() ? DraggingStateEnum.YES : DraggingStateEnum.NO;
            if ((dragState & acceptedDragStates) == 0)
            {
                reason |= CardPlayRejectionReasonEnum.WRONG_DRAGGING_STATE;
            }

            if (reason == CardPlayRejectionReasonEnum.NONE && !_card.CanBePlayed())
            {
                reason |= CardPlayRejectionReasonEnum.CUSTOM_LOGIC_DENIED;
            }

            if (!_card.PlayerHasResourceToCast())
            {
                reason |= CardPlayRejectionReasonEnum.INSUFFICIENT_RESOURCE;
            }

            return reason;
        }

        /// <summary>
        /// Whether the card may be picked up now, logging why not.
        /// </summary>
        public bool CanPickup()
        {
            GameContext context = GlobalManager.GameContext;
            GamePhaseEnum phase = context.VisualCompliantGamePhaseEnum;
            CardPlayRejectionReasonEnum reason = GetRejectionReason(context, phase, DraggingStateEnum.NO);
            if (reason != CardPlayRejectionReasonEnum.NONE)
            {
                Debug.Log($"CARD PLAY : {name} cannot be played ({reason}, phase {phase})");
                return false;
            }
            return true;
        }
    }
}
