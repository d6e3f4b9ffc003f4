using Cards;
using Enums;
using UnityEngine;

namespace Events
{
    /// <summary>
    /// Raised when a card has been played and paid. The deck id comes from the card's
    /// CardController, so each deck manager keeps only its own cards.
    /// </summary>
    public struct PlayedCardEvent
    {
        public GameObject PlayedCardObject;
        public DeckOfCardsId DeckOfCardsId;

        public PlayedCardEvent(GameObject playedCardObject)
        {
            PlayedCardObject = playedCardObject;
            DeckOfCardsId = playedCardObject.GetComponent<CardController>().DeckOfCardsId;
        }
    }
}
