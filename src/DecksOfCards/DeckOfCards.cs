using System.Collections.Generic;
using Cards;
using Enums;
using Managers;
using UnityEngine;

namespace DecksOfCards
{
    /// <summary>
    /// The draw pile of a deck. Cards are resolved through the player's card levels. When the
    /// pile runs out it is rebuilt from the loop source and shuffled again.
    /// </summary>
    public class DeckOfCards : MonoBehaviour
    {
        private readonly List<CardDefinition> _loopSource = new List<CardDefinition>();
        private readonly List<CardDefinition> _pile = new List<CardDefinition>();

        /// <summary>
        /// True while a card can be drawn, from the pile or from a new loop of the source.
        /// </summary>
        public bool HasCardLeft => _pile.Count > 0 || _loopSource.Count > 0;

        /// <summary>
        /// Sets the loop source from the set and fills the pile with it, unshuffled.
        /// </summary>
        public void Initialize(CardIdSet cardIdSet)
        {
            PrepareLoopSource(cardIdSet);
            _pile.Clear();
            _pile.AddRange(_loopSource);
        }

        /// <summary>
        /// Sets the cards the pile is rebuilt from when it runs out, leaving the pile as it is.
        /// </summary>
        public void PrepareLoopSource(CardIdSet cardIdSet)
        {
            _loopSource.Clear();
            foreach (CardId cardId in cardIdSet.CardIdList)
            {
                CardDefinition definition = Resolve(cardId);
                if (definition != null)
                {
                    _loopSource.Add(definition);
                }
            }
        }

        public void Shuffle()
        {
            for (int i = _pile.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                (_pile[i], _pile[j]) = (_pile[j], _pile[i]);
            }
        }

        /// <summary>
        /// Takes the top card of the pile, starting a new shuffled loop of the source when the
        /// pile is empty. Null when there is nothing to draw.
        /// </summary>
        public CardDefinition GetNextCard()
        {
            if (_pile.Count == 0)
            {
                if (_loopSource.Count == 0)
                {
                    return null;
                }

                Debug.Log("DECK OF CARDS : Pile empty, shuffling the deck again");
                _pile.AddRange(_loopSource);
                Shuffle();
            }

            CardDefinition top = _pile[0];
            _pile.RemoveAt(0);
            return top;
        }

        /// <summary>
        /// The build: one entry per card of the deck, with repetitions.
        /// </summary>
        public List<CardDefinition> GetCardList()
        {
            return new List<CardDefinition>(_loopSource);
        }

        /// <summary>
        /// The ids of the cards still in the pile, top first.
        /// </summary>
        public List<CardId> GetRemainingCardIds()
        {
            List<CardId> cardIds = new List<CardId>(_pile.Count);
            foreach (CardDefinition definition in _pile)
            {
                cardIds.Add(definition.CardId);
            }
            return cardIds;
        }

        public void InsertCardAtRandom(CardDefinition definition)
        {
            _pile.Insert(Random.Range(0, _pile.Count + 1), definition);
        }

        /// <summary>
        /// Rebuilds the pile from saved ids, in their order. Ids that no longer resolve are dropped.
        /// </summary>
        public void RestoreFromCardIds(List<CardId> cardIds)
        {
            _pile.Clear();
            foreach (CardId cardId in cardIds)
            {
                CardDefinition definition = Resolve(cardId);
                if (definition != null)
                {
                    _pile.Add(definition);
                }
            }
        }

        private static CardDefinition Resolve(CardId cardId)
        {
            CardDefinition definition = GlobalManager.GameContext.PlayerInstance.ResolveCard(cardId);
            if (definition == null)
            {
                Debug.LogWarning($"DECK OF CARDS : No card definition for {cardId}");
            }
            return definition;
        }
    }
}
