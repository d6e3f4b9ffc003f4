using Cards.Upgrades;
using Enums;
using Managers;
using Player;

namespace Cards.Progression
{
    /// <summary>
    /// The cards the account owns and their levels, saved in AccountData. A non-tarot card
    /// marked AvailableImmediately is owned from the start.
    /// </summary>
    public static class CardCollection
    {
        private static AccountData Account => GlobalManager.GameContext != null ? GlobalManager.GameContext.AccountData : null;

        public static bool IsUnlocked(CardId cardId)
        {
            AccountData accountData = Account;
            if (accountData != null && accountData.IsCardUnlocked(cardId))
            {
                return true;
            }

            CardDefinition definition = GlobalManager.CardDatabase != null ? GlobalManager.CardDatabase.GetPrefab(cardId) : null;
            return definition != null && definition.AvailableImmediately && !definition.Tarot;
        }

        /// <summary>
        /// The owned upgrade level; 0 for a card never upgraded.
        /// </summary>
        public static int GetLevel(CardId cardId)
        {
            AccountData accountData = Account;
            return accountData != null ? accountData.GetCardLevel(cardId) : 0;
        }

        /// <returns>True only when the card was not owned before.</returns>
        public static bool UnlockCard(CardId cardId)
        {
            AccountData accountData = Account;
            if (accountData == null || IsUnlocked(cardId))
            {
                return false;
            }

            accountData.UnlockCard(cardId);
            return true;
        }

        /// <summary>
        /// The definition the account's level of the card yields: the archetype at level 0,
        /// else its resolved copy. Null for an id the database does not hold.
        /// </summary>
        public static CardDefinition GetResolved(CardId cardId)
        {
            CardDefinition definition = GlobalManager.CardDatabase != null ? GlobalManager.CardDatabase.GetPrefab(cardId) : null;
            return CardUpgradeResolver.Resolve(definition, GetLevel(cardId));
        }
    }
}
