/*
 * Runs the Heroes page. OnEnable subscribes to deck changes and roster page changes, labels the
 * hero buttons, then selects the game context's hero. SelectHero records the hero in the game
 * context and in the saved account data, updates the detail panel and roster, and loads that
 * hero's deck. RebuildDeck redraws the deck area, one slot per card copy sorted by action-point
 * cost, whenever CardEvents reports a deck change.
 */
using System.Collections.Generic;
using Cards;
using Cards.Progression;
using Enums;
using Heroes;
using Managers;
using TMPro;
using UI.GuildLibrary;
using UnityEngine;

namespace UI.Hero
{
    /// <summary>
    /// The Heroes page: the selected hero's details, its card roster and the deck being built,
    /// one slot per copy. Selecting a hero here makes it the one of the next run (saved).
    /// </summary>
    public class HeroesPageController : MonoBehaviour
    {
        [SerializeField] private HeroDetailController _heroDetail;
        [SerializeField] private CardRosterController _roster;
        [Tooltip("The roster's card area; its cards are named after their card id.")]
        [SerializeField] private RectTransform _rosterArea;
        [SerializeField] private RectTransform _deckArea;
        [SerializeField] private CardSlotUI _deckSlotPrefab;
        [SerializeField] private TMP_Text _deckCountText;
        [Tooltip("The hero buttons; each is named after its hero id (Hero_<HeroId>).")]
        [SerializeField] private Transform _heroChoice;

        private void OnEnable()
        {
            // Subscribing before SelectHero means any deck change that selection causes is already
            // handled by RebuildDeck.
            CardEvents.OnDeckChanged += RebuildDeck;
            _roster.OnPageChanged += NameRosterCards;
            LabelHeroButtons();
            SelectHero(GlobalManager.GameContext.SelectedHeroId);
        }

        private void OnDisable()
        {
            CardEvents.OnDeckChanged -= RebuildDeck;
            _roster.OnPageChanged -= NameRosterCards;
        }

        private void NameRosterCards()
        {
            for (int i = 0; i < _rosterArea.childCount; i++)
            {
                Transform child = _rosterArea.GetChild(i);
                // Only children with a CardUI are renamed, to "Card_" plus the card id; any other
                // child keeps its name.
                if (child.TryGetComponent(out CardUI card))
                {
                    child.name = $"Card_{card.CardId}";
                }
            }
        }

        /// <summary>
        /// Labels each hero button with its hero's localized name.
        /// </summary>
        private void LabelHeroButtons()
        {
            foreach (HeroDefinition hero in HeroManager.GetHeroDefinitions().Values)
            {
                // Find matches direct children by this exact name, and a hero with no matching
                // button is skipped without error.
                Transform button = _heroChoice.Find("Hero_" + hero.HeroId);
                if (button != null)
                {
                    button.GetComponentInChildren<TMP_Text>(true).text = LibraryTexts.HeroName(hero.HeroId);
                }
            }
        }

        /// <summary>
        /// Shows a hero and makes it the one of the next run.
        /// </summary>
        public void SelectHero(HeroId heroId)
        {
            // The choice is written to both the game context and the account data, and then saved
            // at once, so every selection here writes the save.
            GlobalManager.GameContext.SelectHeroId(heroId);
            GlobalManager.GameContext.AccountData.SelectedHeroId = heroId;
            GlobalManager.GameContext.AccountData.Save();
            _heroDetail.SetHeroDetails(HeroManager.GetHeroDefinition(heroId));
            _roster.SetCurrentHero(heroId);
            _roster.SelectHeroRoster();
            CardEvents.LoadDeck(heroId);
        }

        private void RebuildDeck()
        {
            // Destroy takes effect only at the end of the frame, so each slot is detached first
            // and does not sit beside the new slots in the meantime.
            for (int i = _deckArea.childCount - 1; i >= 0; i--)
            {
                GameObject child = _deckArea.GetChild(i).gameObject;
                child.transform.SetParent(null, false);
                Destroy(child);
            }

            // Copies of a card sit together, cheapest card first.
            var deck = new List<CardId>(CardEvents.CurrentDeck);
            // Orders by action-point cost, then by card id when costs are equal, so copies of one
            // card end up next to each other. Example: A (cost 2), B (cost 1), A gives B, A, A.
            // Each comparison resolves the cards again through Cost.
            deck.Sort((a, b) => Cost(a) != Cost(b) ? Cost(a).CompareTo(Cost(b)) : a.CompareTo(b));
            foreach (CardId cardId in deck)
            {
                CardSlotUI slot = Instantiate(_deckSlotPrefab, _deckArea);
                slot.name = $"Slot_{cardId}";
                slot.SetupByDefinition(CardCollection.GetResolved(cardId));
            }

            // This counts copies, not distinct cards.
            _deckCountText.text = deck.Count.ToString();
        }

        private static int Cost(CardId cardId) => CardCollection.GetResolved(cardId).ActionPointCost;
    }
}
