using System.Linq;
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

        public bool IsAvailable => GlobalManager.CardDatabase.GetShelves().Any(shelf => LibraryShelves.IsUnlocked(shelf.Id));

        public void OpenLibrary()
        {
            if (IsAvailable)
            {
                _menu.PopToPageAndPush(_mainPage, _libraryPage, true);
            }
        }
    }
}
