/*
 * On Start, spawns one card from the configured definition under this object for the configured
 * deck, using the assigned CardManager. The spawned object is not kept here.
 */
using Cards;
using Enums;
using UnityEngine;

namespace DecksOfCards
{
    public class CardSpawner : MonoBehaviour
    {
        [SerializeField]
        private DeckOfCardsId _deckOfCardsId;

        [SerializeField]
        private CardManager _cardManager;
        [SerializeField]
        private CardDefinition _cardDefinition;
        
        
        void Start()
        {
            _cardManager.SpawnCard(_cardDefinition, this.gameObject.transform, _deckOfCardsId);
        }
    }
}
