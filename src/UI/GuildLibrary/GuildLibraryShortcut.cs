using Cards.Shelves;
using Managers;
using UnityEngine;

namespace UI.GuildLibrary
{
    /// <summary>
    /// Opens the Guild Library page from anywhere in the menu: main page up, then the library.
    /// Available once a shelf of the library is open.
    /// </summary>
    public class GuildLibraryShortcut : MonoBehaviour
    {
        [SerializeField] private MenuController _menu;
        [Tooltip("The page the library is reached from; everything above it is closed on the way.")]
        [SerializeField] private Page _mainPage;
        [SerializeField] private Page _libraryPage;

        public bool IsAvailable
        {
            get
            {
                if (GlobalManager.CardDatabase == null)
                {
                    return false;
                }
                foreach (LibraryShelfDefinition shelf in GlobalManager.CardDatabase.GetShelves())
                {
                    if (shelf != null && LibraryShelves.IsUnlocked(shelf.Id))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public void OpenLibrary()
        {
            if (_menu == null || _mainPage == null || _libraryPage == null)
            {
                Debug.LogError($"GUILD_LIBRARY_SHORTCUT : Missing references on {name}", this);
                return;
            }
            if (!IsAvailable)
            {
                return;
            }
            _menu.PopToPageAndPush(_mainPage, _libraryPage, true);
        }
    }
}
