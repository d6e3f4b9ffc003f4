using Enums;

namespace Events
{
    /// <summary>
    /// A card asks to end the player's card turn.
    /// </summary>
    public struct TurnSkipRequestedEvent
    {
        public CardId CardId { get; }

        public TurnSkipRequestedEvent(CardId cardId)
        {
            CardId = cardId;
        }
    }
}
