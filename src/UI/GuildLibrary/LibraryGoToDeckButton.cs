/*
 * A button that follows the library's selected hero while enabled, subscribing to its hero changes
 * in OnEnable and dropping them in OnDisable, and opens that hero's deck when clicked.
 */
using Enums;
using UI.Hero;
using UnityEngine;
using UnityEngine.UI;

namespace UI.GuildLibrary
{
    // Opens the hero screen on the deck part for the selected hero, through
    // the shared HeroDeckShortcut. Disabled for a hero with no deck.
    public class LibraryGoToDeckButton : MonoBehaviour
    {
        [SerializeField] Button _button;
        [SerializeField] GuildLibraryController _library;
        [SerializeField] HeroDeckShortcut _shortcut;

        void Awake()
        {
            // With any reference unset, the click handler is never attached, so the button does
            // nothing for the component's lifetime.
            if (_button == null || _library == null || _shortcut == null)
            {
                Debug.LogError("LIBRARY_GO_TO_DECK : Missing references on " + name, this);
                return;
            }

            _button.onClick.AddListener(GoToDeck);
        }

        void OnEnable()
        {
            if (_library == null)
                return;

            _library.OnHeroChanged += Refresh;
            // Changes made while disabled go unheard, so the state is brought up to date on each
            // enable.
            Refresh(_library.SelectedHero);
        }

        void OnDisable()
        {
            if (_library != null)
                _library.OnHeroChanged -= Refresh;
        }

        void Refresh(HeroId heroId)
        {
            if (_button != null)
                _button.interactable = HeroDeckShortcut.HasDeck(heroId);
        }

        void GoToDeck()
        {
            // The hero is read at click time, not kept from the last Refresh.
            if (_library != null && _shortcut != null)
                _shortcut.OpenDeck(_library.SelectedHero);
        }
    }
}
