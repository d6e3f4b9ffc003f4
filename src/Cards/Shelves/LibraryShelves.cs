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
            AccountData accountData = GlobalManager.GameContext != null ? GlobalManager.GameContext.AccountData : null;
            if (accountData == null || GlobalManager.CardDatabase == null)
            {
                return false;
            }
            if (accountData.IsShelfUnlocked(shelfId))
            {
                return true;
            }

            foreach (LibraryShelfDefinition shelf in GlobalManager.CardDatabase.GetShelves())
            {
                if (shelf != null && shelf.Id == shelfId)
                {
                    return shelf.ConditionsMet(accountData);
                }
            }
            return false;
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
                if (shelf != null && !IsUnlocked(shelf.Id) && accountData.UnlockShelf(shelf.Id))
                {
                    count++;
                }
            }
            return count;
        }
    }
}
