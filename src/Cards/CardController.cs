/*
 * Pairs the card shown on screen with the id of the deck it belongs to: a definition is passed
 * straight through to the card's setup, and the deck id is set separately.
 */
using DecksOfCards;
using Enums;
using UnityEngine;

namespace Cards
{
    public class CardController : MonoBehaviour
    {
        [SerializeField]
        private Card            _card;
        
        /// <summary>
        /// Not serialized, so it keeps its default value until SetDeckOfCardsId is called.
        /// </summary>
        private DeckOfCardsId   _deckOfCardsId;

        public Card Card => _card;

        public DeckOfCardsId DeckOfCardsId => _deckOfCardsId;

        public void SetDeckOfCardsId(DeckOfCardsId deckOfCardsId)
        {
            _deckOfCardsId = deckOfCardsId;
        }

        public void InitializeCard(CardDefinition cardDefinition)
        {
            _card.SetupByDefinition(cardDefinition);
        }
    }
}
