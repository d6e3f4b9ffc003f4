using System.Linq;
using Enums;
using Managers;
using Player;

namespace Cards.Shelves
{
    /// <summary>
    /// Which library shelves the account has open: those unlocked for good (saved in the account)
    /// and those whose unlock conditions hold.
    /// </summary>
    public static class LibraryShelves
    {
        public static bool IsUnlocked(LibraryShelfId shelfId)
        {
            AccountData accountData = GlobalManager.GameContext.AccountData;
            return accountData.IsShelfUnlocked(shelfId)
                   || GlobalManager.CardDatabase.GetShelves().Any(shelf => shelf.Id == shelfId && shelf.ConditionsMet(accountData));
        }

        /// <summary>
        /// Unlocks every shelf of the card database for the account.
        /// </summary>
        /// <returns>How many shelves were not unlocked before.</returns>
        public static int UnlockAll(AccountData accountData)
        {
            int count = 0;
            foreach (LibraryShelfDefinition shelf in GlobalManager.CardDatabase.GetShelves())
            {
                if (!IsUnlocked(shelf.Id) && accountData.UnlockShelf(shelf.Id))
                {
                    count++;
                }
            }
            return count;
        }
    }
}
