using System.Collections.Generic;
using Cards;
using Enums;
using Helpers;
using Interaction;
using UnityEngine;
using Visual.ModularEffect;

namespace DecksOfCards
{
    /// <summary>
    /// Spawns, tags and removes card objects. It keeps each card it spawns so DestroyAllCards can
    /// remove them.
    /// </summary>
    public class CardManager : MonoBehaviour
    {
        private List<GameObject> _spawnedCards = new ();

        /// <summary>
        /// Spawns a card from its definition under <paramref name="parent"/>, tells it which deck it belongs to,
        /// initializes it and tags its interaction controllers for that deck.
        /// </summary>
        public GameObject SpawnCard(CardDefinition cardDefinition, Transform parent, DeckOfCardsId deckOfCardsId)
        {
            GameObject cardObject = Instantiate(cardDefinition.CardPrefab, parent);
            _spawnedCards.Add(cardObject);
            
            //Manage the logic for the specific card type
            if (!cardObject.TryGetComponent(out Cards.CardController cardController))
            {
                Debug.LogError("CARD_MANAGER : Missing CardController component");
                _spawnedCards.Remove(cardObject);
                Destroy(cardObject);
                return null;
            }

            // The deck id is set first, then the card is initialized, then its interaction
            // category is applied.
            cardController.SetDeckOfCardsId(deckOfCardsId);

            cardController.InitializeCard(cardDefinition);

            ApplyInteractionCategory(cardObject, deckOfCardsId);

            return cardObject;
        }

        /// <summary>
        /// Tags every interaction controller on the card with the category of the deck it belongs to.
        /// Dungeon and player cards get their own categories; cards of any other deck are left untagged.
        /// </summary>
        private void ApplyInteractionCategory(GameObject cardObject, DeckOfCardsId deckOfCardsId)
        {
            var category = deckOfCardsId switch
            {
                DeckOfCardsId.DUNGEON_DECK => InteractionCategoryEnum.DUNGEON_CARD,
                DeckOfCardsId.PLAYER_DECK => InteractionCategoryEnum.PLAYER_HAND_CARD,
                _ => InteractionCategoryEnum.NONE,
            };

            // Cards of any other deck keep whatever category their controllers already have.
            if (category == InteractionCategoryEnum.NONE)
            {
                return;
            }

            // Only controllers on the card's root object are tagged, not those on its children.
            foreach (InteractionController controller in cardObject.GetComponents<InteractionController>())
            {
                controller.SetCategory(category);
            }
        }

        /// <summary>
        /// Stops tracking the card.
        /// </summary>
        public void DespawnCard(GameObject cardObject, float burnSpeed = 1f)
        {
            _spawnedCards.Remove(cardObject);

            //Disable position smoothing so the card doesn't visually jump to its original position when destroyed
            PositionHelper.DisableSmoothPosition(cardObject);

            // With an effect controller, the effect plays at burnSpeed and the card is not
            // destroyed here.
            if (cardObject.TryGetComponent(out ModularEffectController effectController))
            {
                effectController.ActivateEffect(burnSpeed);
            }
            else
            {
                Destroy(cardObject);
            }
        }

        public void DestroyAllCards()
        {
            Debug.Log($"CardManager : Destroying {_spawnedCards.Count.ToString()} cards");
            foreach (GameObject cardObject in _spawnedCards)
            {
                Destroy(cardObject);
            }
            
            // Unity's Destroy takes effect later in the frame. The list is emptied at once so no
            // stale entries remain.
            _spawnedCards.Clear();
        }
    }
}
