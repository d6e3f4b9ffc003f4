using System.Collections.Generic;
using Cards;
using Cards.Progression;
using Enums;
using Heroes;
using Managers;
using Player;
using TMPro;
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

        private void OnEnable()
        {
            CardEvents.OnDeckChanged += RebuildDeck;
            if (_roster != null)
            {
                _roster.OnPageChanged += NameRosterCards;
            }
            SelectHero(CurrentHero());
        }

        private void OnDisable()
        {
            CardEvents.OnDeckChanged -= RebuildDeck;
            if (_roster != null)
            {
                _roster.OnPageChanged -= NameRosterCards;
            }
        }

        private void NameRosterCards()
        {
            if (_rosterArea == null)
            {
                return;
            }
            for (int i = 0; i < _rosterArea.childCount; i++)
            {
                Transform child = _rosterArea.GetChild(i);
                if (child.TryGetComponent(out CardUI card))
                {
                    child.name = $"Card_{card.CardId}";
                }
            }
        }

        /// <summary>
        /// Shows a hero; an unknown, hidden or locked one is ignored.
        /// </summary>
        public void SelectHero(HeroId heroId)
        {
            HeroDefinition definition = HeroManager.GetHeroDefinition(heroId);
            if (definition == null || definition.Hidden || definition.Locked)
            {
                return;
            }

            GlobalManager.GameContext.SelectHeroId(heroId);
            AccountData accountData = GlobalManager.GameContext.AccountData;
            if (accountData.IsLoaded)
            {
                accountData.SelectedHeroId = heroId;
            }

            if (_heroDetail != null)
            {
                _heroDetail.SetHeroDetails(definition);
            }
            if (_roster != null)
            {
                _roster.SetCurrentHero(heroId);
                _roster.SelectHeroRoster();
            }
            CardEvents.LoadDeck(heroId);
        }

        /// <summary>
        /// The context's hero when it can be shown, else the first pickable hero.
        /// </summary>
        private static HeroId CurrentHero()
        {
            if (IsPickable(GlobalManager.GameContext.SelectedHeroId))
            {
                return GlobalManager.GameContext.SelectedHeroId;
            }
            foreach (HeroId heroId in System.Enum.GetValues(typeof(HeroId)))
            {
                if (IsPickable(heroId))
                {
                    return heroId;
                }
            }
            return GlobalManager.GameContext.SelectedHeroId;
        }

        private static bool IsPickable(HeroId heroId)
        {
            HeroDefinition definition = HeroManager.GetHeroDefinition(heroId);
            return definition != null && !definition.Hidden && !definition.Locked && heroId != HeroId.COMMON;
        }

        private void RebuildDeck()
        {
            if (_deckArea == null || _deckSlotPrefab == null)
            {
                return;
            }

            for (int i = _deckArea.childCount - 1; i >= 0; i--)
            {
                GameObject child = _deckArea.GetChild(i).gameObject;
                child.transform.SetParent(null, false);
                Destroy(child);
            }

            // Copies of a card sit together, cheapest card first.
            var deck = new List<CardId>(CardEvents.CurrentDeck);
            deck.Sort((a, b) => Cost(a) != Cost(b) ? Cost(a).CompareTo(Cost(b)) : a.CompareTo(b));
            foreach (CardId cardId in deck)
            {
                CardDefinition definition = CardCollection.GetResolved(cardId);
                if (definition == null)
                {
                    continue;
                }
                CardSlotUI slot = Instantiate(_deckSlotPrefab, _deckArea);
                slot.name = $"Slot_{cardId}";
                slot.SetupByDefinition(definition);
            }

            if (_deckCountText != null)
            {
                _deckCountText.text = deck.Count.ToString();
            }
        }

        private static int Cost(CardId cardId)
        {
            CardDefinition definition = CardCollection.GetResolved(cardId);
            return definition != null ? definition.ActionPointCost : 0;
        }
    }
}
