using System;
using Enums;
using UnityEngine;
using UnityEngine.UI;

namespace UI.GuildLibrary
{
    // One hero's button in the library's horizontal selector: the avatar to
    // click, and the frame around it lit from code while its hero is the one
    // being viewed.
    public class LibraryHeroButtonController : MonoBehaviour
    {
        [SerializeField] Button _button;
        [SerializeField] Image _avatarImage;
        [Tooltip("The component that marks the selected hero (the frame's UIEffect): enabled on the selected one, disabled on the others.")]
        [SerializeField] Behaviour _selectedEffect;

        /// <summary>
        /// Null until Setup, so a click before Setup does nothing.
        /// </summary>
        Action<HeroId> _onClicked;

        public HeroId HeroId { get; private set; }

        void Awake()
        {
            // Added once. HeroId and _onClicked are read at click time, so a later Setup retargets
            // the button without another listener.
            _button.onClick.AddListener(() => _onClicked?.Invoke(HeroId));
        }

        public void Setup(HeroId heroId, Sprite avatar, Action<HeroId> onClicked)
        {
            HeroId = heroId;
            _onClicked = onClicked;

            // A hero with no picture leaves the frame empty.
            if (_avatarImage != null)
            {
                _avatarImage.sprite = avatar;
                // An Image with no sprite would draw a plain rectangle.
                _avatarImage.enabled = avatar != null;
            }
        }

        public void SetSelected(bool selected)
        {
            if (_selectedEffect != null)
                _selectedEffect.enabled = selected;
        }
    }
}
