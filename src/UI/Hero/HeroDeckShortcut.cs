using Enums;
using Heroes;
using Managers;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Hero
{
    /// <summary>
    /// Opens the Menu on a hero's deck page from anywhere in the app: main page up, the hero page (Details shown) with Deck selected.
    /// </summary>
    public class HeroDeckShortcut : MonoBehaviour
    {
        [SerializeField] private MenuController _menu;
        [Tooltip("The page both sections are reached from; everything above it is closed on the way.")]
        [SerializeField] private Page _mainPage;
        [SerializeField] private Page _heroesPage;
        [SerializeField] private Page _detailsPage;
        [Tooltip("The Heroes page's Details tab button: the one it clicks by itself on activation.")]
        [SerializeField] private Button _detailsButton;
        [Tooltip("The Heroes page's Deck tab button.")]
        [SerializeField] private Button _deckButton;

        /// <summary>
        /// False for an unknown, null, hidden or locked hero.
        /// </summary>
        public static bool HasDeck(HeroId heroId) =>
            HeroManager.GetHeroDefinitions().TryGetValue(heroId, out var definition) &&
            definition != null && !definition.Hidden && !definition.Locked;

        public void OpenDeck(HeroId heroId)
        {
            if (_menu == null || _mainPage == null || _heroesPage == null || _detailsPage == null || _detailsButton == null || _deckButton == null)
            {
                Debug.LogError($"HERO_DECK_SHORTCUT : Missing references on {name}", this);
                return;
            }
            if (!HasDeck(heroId))
            {
                return;
            }
            // The hero is selected before the pages are pushed.
            GlobalManager.GameContext.SelectHeroId(heroId);
            _menu.PopToPageAndPush(_mainPage, _heroesPage, true);
            // The Details button's ClickButtonOnEnable would click it later on its own:
            // cancel that pending click and click Details at once instead.
            var clickOnEnable = _detailsButton.GetComponent<ClickButtonOnEnable>();
            if (clickOnEnable != null)
            {
                clickOnEnable.CancelPendingClick();
            }
            // Details is clicked first, then Deck, and the Details page is closed without its
            // transition.
            _detailsButton.onClick.Invoke();
            _deckButton.onClick.Invoke();
            _detailsPage.CloseInstant();
        }
    }
}
