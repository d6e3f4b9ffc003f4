/*
 * Rebuilds the Guild Library page from scratch whenever anything changes. OnEnable picks a hero
 * (the last one chosen on this page, otherwise the game context's), renames the selector's
 * buttons, and subscribes to the selector and to CardLibrary's research and upgrade events.
 * Rebuild then clears the shelf area and adds, for each unlocked shelf, a title, a random-research
 * button and one exhibit per card. Every handler simply rebuilds, so all buttons and hover
 * handlers are recreated from current state. OnHeroChanged fires after each rebuild that follows a
 * hero change.
 */
using System;
using System.Collections.Generic;
using Cards;
using Cards.Progression;
using Cards.Shelves;
using Enums;
using Guild.Alchemy;
using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.GuildLibrary
{
    /// <summary>
    /// The Guild Library page: the hero selector, then per unlocked shelf its title with the
    /// hero's progress, a random research button and one exhibit per card of the hero, with
    /// targeted research or upgrade. Resting on an exhibit zooms it and shows the cost of its
    /// action. The page is rebuilt after every research or upgrade.
    /// </summary>
    public class GuildLibraryController : MonoBehaviour
    {
        [SerializeField] private LibraryHeroSelectorController _heroSelector;
        [Tooltip("The selector's button area; its buttons are named after their hero.")]
        [SerializeField] private RectTransform _heroButtonArea;
        [SerializeField] private LibraryCardZoom _zoom;
        [SerializeField] private LibraryCostView _costView;
        [SerializeField] private RectTransform _shelfArea;
        [SerializeField] private TMP_Text _shelfTitlePrefab;
        [Tooltip("A Button with a TMP_Text child.")]
        [SerializeField] private Button _shelfResearchPrefab;
        [SerializeField] private LibraryCardDisplay _exhibitPrefab;

        /// <summary>
        /// Keeps the hero chosen on this page across disable and enable. _heroChosen tells whether
        /// this has been set yet, so that the first enable uses the game context's hero instead.
        /// </summary>
        private HeroId _selectedHero;
        private bool _heroChosen;

        public event Action<HeroId> OnHeroChanged;

        public HeroId SelectedHero => _selectedHero;

        private void OnEnable()
        {
            HeroId preferred = _heroChosen ? _selectedHero : GlobalManager.GameContext.SelectedHeroId;
            // The page shows the hero that Build returns, not the preferred one passed in.
            _selectedHero = _heroSelector.Build(preferred);
            _heroChosen = true;
            NameHeroButtons();
            _heroSelector.OnHeroSelected += SelectHero;
            CardLibrary.OnCardResearched += OnCardResearched;
            CardLibrary.OnCardUpgraded += OnCardUpgraded;
            Rebuild();
            // Fired after Rebuild, so listeners find the page already built for this hero.
            OnHeroChanged?.Invoke(_selectedHero);
        }

        private void OnDisable()
        {
            _heroSelector.OnHeroSelected -= SelectHero;
            CardLibrary.OnCardResearched -= OnCardResearched;
            CardLibrary.OnCardUpgraded -= OnCardUpgraded;
        }

        private void NameHeroButtons()
        {
            // Only children that carry a LibraryHeroButtonController are renamed, to "Hero_" plus
            // their hero id; other children keep their names.
            for (int i = 0; i < _heroButtonArea.childCount; i++)
            {
                if (_heroButtonArea.GetChild(i).TryGetComponent(out LibraryHeroButtonController button))
                {
                    button.name = $"Hero_{button.HeroId}";
                }
            }
        }

        private void SelectHero(HeroId heroId)
        {
            _selectedHero = heroId;
            Rebuild();
            OnHeroChanged?.Invoke(heroId);
        }

        private void OnCardResearched(LibraryResearchEvent researchEvent) => Rebuild();

        private void OnCardUpgraded(LibraryUpgradeEvent upgradeEvent) => Rebuild();

        private void Rebuild()
        {
            // Walks backwards because each unparented child shifts the indices of the ones after
            // it.
            for (int i = _shelfArea.childCount - 1; i >= 0; i--)
            {
                GameObject child = _shelfArea.GetChild(i).gameObject;
                // Unparented first, as Destroy waits for the end of the frame.
                child.transform.SetParent(null, false);
                Destroy(child);
            }
            // Cleared as well, so the cost of a destroyed exhibit does not stay on screen.
            _costView.Clear();

            foreach (LibraryShelfDefinition shelf in GlobalManager.CardDatabase.GetShelves())
            {
                // A locked shelf gets nothing at all: no title, no research button and no
                // exhibits.
                if (LibraryShelves.IsUnlocked(shelf.Id))
                {
                    AddShelf(shelf);
                }
            }
        }

        private void AddShelf(LibraryShelfDefinition shelf)
        {
            (int unlocked, int total) = CardLibrary.GetProgress(shelf, _selectedHero);
            TMP_Text title = Instantiate(_shelfTitlePrefab, _shelfArea);
            title.name = $"Shelf_{shelf.Id}";
            // Example: 4 of the hero's 10 cards on this shelf unlocked gives the shelf name
            // followed by "4/10".
            title.text = $"{Localize(shelf.NameKey)} {unlocked}/{total}";

            Button research = Instantiate(_shelfResearchPrefab, _shelfArea);
            research.name = $"Research_{shelf.Id}";
            SetLabel(research, "ui_library_research_random", shelf.RandomResearchCost);
            // The lambda reads _selectedHero at click time and discards the out value. Nothing
            // here refreshes the page after the click; the page refreshes only when a CardLibrary
            // research or upgrade event arrives.
            research.onClick.AddListener(() => CardLibrary.TryResearchRandom(shelf, _selectedHero, out _));

            foreach (CardDefinition card in CardLibrary.GetCardsOf(shelf, _selectedHero))
            {
                AddExhibit(card);
            }
        }

        private void AddExhibit(CardDefinition card)
        {
            bool owned = CardCollection.IsUnlocked(card.CardId);
            bool atMax = CardLibrary.IsAtMaxLevel(card);
            // Owned cards show the resolved definition from the collection, and locked cards show
            // the base definition.
            CardDefinition shown = owned ? CardCollection.GetResolved(card.CardId) : card;
            // The cost depends on the card's state. Locked gives the targeted research cost. Owned
            // below max gives the cost of the next level, the current level plus 1. Owned at max
            // gives null, which leaves the labels and the cost view with no cost.
            LibraryCost cost = owned
                ? (atMax ? null : CardLibrary.GetUpgradeCost(card, CardCollection.GetLevel(card.CardId) + 1))
                : CardLibrary.GetTargetedCost(card);

            LibraryCardDisplay exhibit = Instantiate(_exhibitPrefab, _shelfArea);
            exhibit.name = $"Exhibit_{card.CardId}";
            exhibit.Show(shown, attachTooltips: true);

            // Locked takes precedence over max level, so a card that is not owned never shows the
            // max-level state.
            exhibit.StateText.text = Localize(!owned ? "ui_library_locked" : atMax ? "ui_library_max_level" : "ui_library_owned");
            // Both buttons are always created and labelled with the same cost, but at most one of
            // them is active, and none at max level.
            exhibit.ResearchButton.gameObject.SetActive(!owned);
            SetLabel(exhibit.ResearchButton, "ui_library_research", cost);
            exhibit.ResearchButton.onClick.AddListener(() => CardLibrary.TryResearchTargeted(card));
            exhibit.UpgradeButton.gameObject.SetActive(owned && !atMax);
            SetLabel(exhibit.UpgradeButton, "ui_library_upgrade", cost);
            exhibit.UpgradeButton.onClick.AddListener(() => CardLibrary.TryUpgrade(card));

            // The hover handlers capture this exhibit's shown definition and cost. Only a rebuild,
            // which creates new exhibits, brings them up to date.
            exhibit.CardView.HoverEntered += _ =>
            {
                _zoom.Show(exhibit, shown, exhibit);
                _costView.Show(cost);
            };
            exhibit.CardView.HoverExited += _ => _zoom.Hide(exhibit);
        }

        /// <summary>
        /// The button's label: the action, then what it costs, e.g. "Research (3 Tome pages)".
        /// </summary>
        private static void SetLabel(Button button, string key, LibraryCost cost)
        {
            var parts = new List<string>();
            // A null or empty cost leaves the bare action label with no parentheses.
            if (cost != null)
            {
                foreach (RecipeIngredient ingredient in cost.Entries)
                {
                    parts.Add($"{ingredient.Quantity} {Localize(ingredient.Item.GameEntityReference.Name)}");
                }
            }
            string label = Localize(key);
            button.GetComponentInChildren<TMP_Text>(true).text = parts.Count > 0 ? $"{label} ({string.Join(", ", parts)})" : label;
        }

        private static string Localize(string key) => GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(key);
    }
}
