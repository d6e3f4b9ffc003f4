using System;
using System.Collections.Generic;
using Cards.Progression;
using Enums;
using Heroes;
using Managers;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cards
{
    /// <summary>
    /// The deck being built on the Heroes page: the selected hero's deck, saved in AccountData.
    /// A left click on a roster card adds a copy up to its MaxPerDeck, a right click on a deck
    /// slot removes one. This deck is the run's card set.
    /// </summary>
    public static class CardEvents
    {
        private static readonly List<CardId> _deck = new List<CardId>();
        private static HeroId _deckHeroId;
        private static bool _loaded;

        /// <summary>
        /// A card's copy count in the deck changed: (card, copies now).
        /// </summary>
        public static event Action<CardId, int> OnCardDeckCounterChange;

        /// <summary>
        /// The deck changed in any way (a copy added or removed, another deck loaded).
        /// </summary>
        public static event Action OnDeckChanged;

        public static IReadOnlyList<CardId> CurrentDeck => _deck;

        /// <summary>
        /// A hero's deck: the one saved, else its starting deck, keeping only cards the account owns.
        /// </summary>
        public static List<CardId> GetHeroDeck(HeroId heroId)
        {
            List<CardId> deck = GlobalManager.GameContext.AccountData.GetHeroDeck(heroId)
                ?? new List<CardId>(HeroManager.GetHeroDefinition(heroId).StartingDeck);
            deck.RemoveAll(cardId => !CardCollection.IsUnlocked(cardId));
            return deck;
        }

        /// <summary>
        /// Makes a hero's deck the one edited, and reports every count that changed.
        /// </summary>
        public static void LoadDeck(HeroId heroId)
        {
            var touched = new HashSet<CardId>(_deck);
            _deck.Clear();
            _deck.AddRange(GetHeroDeck(heroId));
            _deckHeroId = heroId;
            _loaded = true;
            touched.UnionWith(_deck);
            foreach (CardId cardId in touched)
            {
                OnCardDeckCounterChange?.Invoke(cardId, Count(cardId));
            }
            OnDeckChanged?.Invoke();
        }

        /// <summary>
        /// A roster card was clicked: the left button adds a copy, refused at MaxPerDeck.
        /// </summary>
        public static void CardClicked(CardId cardId, PointerEventData.InputButton button)
        {
            if (button != PointerEventData.InputButton.Left || !_loaded)
            {
                return;
            }

            // The resolved definition, since an upgrade may raise max_per_deck.
            CardDefinition definition = CardCollection.GetResolved(cardId);
            int count = Count(cardId);
            if (count >= definition.MaxPerDeck)
            {
                Debug.Log($"CARD_EVENTS : {cardId} already {count}/{definition.MaxPerDeck} in the deck of {_deckHeroId}");
                return;
            }

            _deck.Add(cardId);
            Changed(cardId);
        }

        /// <summary>
        /// A deck slot was right-clicked: one copy leaves the deck.
        /// </summary>
        public static void CardSlotClicked(CardId cardId)
        {
            if (!_loaded || !_deck.Remove(cardId))
            {
                return;
            }
            Changed(cardId);
        }

        /// <returns>False while no deck is loaded; the count is then 0.</returns>
        public static bool TryGetCardDeckCount(CardId cardId, out int count)
        {
            count = _loaded ? Count(cardId) : 0;
            return _loaded;
        }

        private static int Count(CardId cardId) => _deck.FindAll(id => id == cardId).Count;

        private static void Changed(CardId cardId)
        {
            AccountData accountData = GlobalManager.GameContext.AccountData;
            accountData.SetHeroDeck(_deckHeroId, new List<CardId>(_deck));
            accountData.Save();
            Debug.Log($"CARD_EVENTS : deck of {_deckHeroId} has {Count(cardId)}x {cardId}, {_deck.Count} cards");
            OnCardDeckCounterChange?.Invoke(cardId, Count(cardId));
            OnDeckChanged?.Invoke();
        }
    }
}
