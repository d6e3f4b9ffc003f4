using System.Collections.Generic;
using Cards;
using Events;
using UnityEngine;

namespace DecksOfCards
{
    /// <summary>
    /// A row of cards: the player hand, or the dealt dungeon cards. Cards become children of the
    /// layout, in hand order, spaced along x.
    /// </summary>
    public class CardHandLayout : MonoBehaviour
    {
        [Tooltip("Raises PlayerHandChangedEvent when a card joins or leaves. On for the player hand only.")]
        [SerializeField] private bool _raisesHandChanged = true;
        [SerializeField] private float _cardSpacing = 1.2f;

        private readonly List<GameObject> _cards = new List<GameObject>();

        public List<GameObject> Cards => _cards;

        public int CardCount => _cards.Count;

        public void AddCard(GameObject cardObject)
        {
            cardObject.transform.SetParent(transform, false);
            if (cardObject.TryGetComponent(out Card card) && card.Definition != null)
            {
                // The object is named after its card, so the hand reads as card names.
                cardObject.name = card.Definition.name.Replace("(Clone)", string.Empty).Trim();
            }

            _cards.Add(cardObject);
            Refresh();
        }

        public void RemoveCard(GameObject cardObject)
        {
            if (_cards.Remove(cardObject))
            {
                Refresh();
            }
        }

        public void RemoveFirstCard()
        {
            if (_cards.Count == 0)
            {
                return;
            }

            _cards.RemoveAt(0);
            Refresh();
        }

        /// <summary>
        /// Destroys every card of the layout.
        /// </summary>
        public void Purge()
        {
            foreach (GameObject cardObject in _cards)
            {
                if (cardObject != null)
                {
                    Destroy(cardObject);
                }
            }

            _cards.Clear();
            Refresh();
        }

        /// <summary>
        /// How many copies of this card the layout holds, compared by card id.
        /// </summary>
        public int CountCopies(CardDefinition cardDefinition)
        {
            int count = 0;
            foreach (GameObject cardObject in _cards)
            {
                if (cardObject != null && cardObject.TryGetComponent(out Card card) && card.CardId == cardDefinition.CardId)
                {
                    count++;
                }
            }
            return count;
        }

        private void Refresh()
        {
            for (int i = 0; i < _cards.Count; i++)
            {
                GameObject cardObject = _cards[i];
                if (cardObject == null)
                {
                    continue;
                }

                Vector3 position = new Vector3((i - (_cards.Count - 1) * 0.5f) * _cardSpacing, 0f, 0f);
                cardObject.transform.SetSiblingIndex(i);
                cardObject.transform.localPosition = position;
                if (cardObject.TryGetComponent(out CardReadyPosition readyPosition))
                {
                    readyPosition.SetReadyPosition(position);
                    readyPosition.SetReadyRotation(Quaternion.identity);
                }
            }

            if (_raisesHandChanged)
            {
                GameEventDispatcher.InvokeOnPlayerHandChanged(new PlayerHandChangedEvent());
            }
        }
    }
}
