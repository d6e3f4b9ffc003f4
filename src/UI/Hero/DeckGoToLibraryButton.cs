/*
 * Wires a button to open the guild library through a GuildLibraryShortcut, and hides the button
 * whenever the shortcut is unavailable.
 */
using UI.GuildLibrary;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Hero
{
    public class DeckGoToLibraryButton : MonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private GuildLibraryShortcut _shortcut;

        private CanvasGroup _canvasGroup;

        private void Awake()
        {
            // With a missing reference, no listener is added and _canvasGroup stays null, so
            // OnEnable does nothing.
            if (_button == null || _shortcut == null)
            {
                Debug.LogError($"DECK_GO_TO_LIBRARY : Missing references on {name}", this);
                return;
            }
            _button.onClick.AddListener(_shortcut.OpenLibrary);
            _canvasGroup = GetComponent<CanvasGroup>();
            if (_canvasGroup == null)
            {
                _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }

        private void OnEnable()
        {
            if (_canvasGroup == null || _shortcut == null)
            {
                return;
            }
            // Availability is read again on every enable. When unavailable, the object stays
            // active but is invisible and takes no input.
            bool available = _shortcut.IsAvailable;
            _canvasGroup.alpha = available ? 1f : 0f;
            _canvasGroup.interactable = available;
            _canvasGroup.blocksRaycasts = available;
        }
    }
}
