using System;
using System.Collections.Generic;
using System.Linq;
using Enums;
using Heroes;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

namespace UI.GuildLibrary
{
    // The library's horizontal hero selector: a button per selectable hero,
    // followed by the guild's, and a plate with the selected hero's name. The
    // selectable heroes are those neither Hidden nor Locked, everyone but the
    // COMMON pseudo-hero, sorted by the hero id.
    public class LibraryHeroSelectorController : MonoBehaviour
    {
        [SerializeField] RectTransform _buttonArea;
        [SerializeField] LibraryHeroButtonController _buttonPrefab;
        [SerializeField] TMP_Text _selectedNameText;
        [Tooltip("The Guild's icon, used when the COMMON pseudo-hero has no portrait of its own.")]
        [SerializeField] Sprite _guildAvatar;

        readonly List<LibraryHeroButtonController> _buttons = new List<LibraryHeroButtonController>();
        /// <summary>
        /// Always one of the built buttons' heroes after Build.
        /// </summary>
        HeroId _selected;

        public event Action<HeroId> OnHeroSelected;

        // Rebuilds the buttons; the remembered hero when still present,
        // the first button otherwise. Returns the selected hero.
        public HeroId Build(HeroId preferred)
        {
            Clear();

            foreach (var definition in PickableHeroes())
                AddButton(definition.HeroId, Picture(definition));

            // The guild button is added even when no hero is pickable, so _buttons[0] below always
            // exists.
            AddButton(HeroId.COMMON, GuildPicture());

            // A remembered hero no longer listed, such as one now Locked, falls back to the first
            // button: the first pickable hero, or COMMON when there is none.
            _selected = _buttons.Any(button => button.HeroId == preferred)
                ? preferred
                : _buttons[0].HeroId;
            // Build raises no OnHeroSelected; the caller gets the hero from the return value.
            RefreshSelection();

            return _selected;
        }

        static List<HeroDefinition> PickableHeroes()
        {
            var all = HeroManager.GetHeroDefinitions();
            // No definitions leaves only the guild button.
            if (all == null)
                return new List<HeroDefinition>();

            // Sorted by HeroId, so the row order does not follow the dictionary's order.
            return all.Values
                .Where(definition => definition != null
                    && !definition.Hidden
                    && !definition.Locked
                    && definition.HeroId != HeroId.COMMON)
                .OrderBy(definition => definition.HeroId)
                .ToList();
        }

        // The hero's portrait when it has one, its avatar otherwise.
        static Sprite Picture(HeroDefinition definition)
        {
            return definition.Portrait != null ? definition.Portrait : definition.Avatar;
        }

        // The COMMON pseudo-hero's own portrait, falling back to the designated
        // guild icon (_guildAvatar) when it has none.
        Sprite GuildPicture()
        {
            var all = HeroManager.GetHeroDefinitions();
            if (all != null && all.TryGetValue(HeroId.COMMON, out var definition)
                && definition != null && definition.Portrait != null)
            {
                return definition.Portrait;
            }
            return _guildAvatar;
        }

        void AddButton(HeroId heroId, Sprite avatar)
        {
            var button = Instantiate(_buttonPrefab, _buttonArea);
            button.Setup(heroId, avatar, OnButtonClicked);
            _buttons.Add(button);
        }

        void OnButtonClicked(HeroId heroId)
        {
            // Clicking the hero already shown raises no event.
            if (heroId == _selected)
                return;

            _selected = heroId;
            RefreshSelection();
            // Frames and name plate are updated before listeners hear of the change.
            OnHeroSelected?.Invoke(heroId);
        }

        void RefreshSelection()
        {
            foreach (var button in _buttons)
                button.SetSelected(button.HeroId == _selected);

            if (_selectedNameText != null)
                _selectedNameText.text = LibraryTexts.HeroName(_selected);
        }

        void Clear()
        {
            foreach (var button in _buttons)
            {
                if (button == null)
                    continue;

                // Destroy waits for the end of the frame. Unparenting first keeps the old buttons
                // out of the area's layout during a rebuild.
                button.transform.SetParent(null, false);
                Destroy(button.gameObject);
            }

            _buttons.Clear();
        }
    }
}
