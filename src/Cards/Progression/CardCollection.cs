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
        private static AccountData Account => GlobalManager.GameContext.AccountData;

        public static bool IsUnlocked(CardId cardId)
        {
            if (Account.IsCardUnlocked(cardId))
            {
                return true;
            }

            CardDefinition definition = GlobalManager.CardDatabase.GetPrefab(cardId);
            return definition != null && definition.AvailableImmediately && !definition.Tarot;
        }

        /// <summary>
        /// The owned upgrade level; 0 for a card never upgraded.
        /// </summary>
        public static int GetLevel(CardId cardId)
        {
            return Account.GetCardLevel(cardId);
        }

        /// <returns>True only when the card was not owned before.</returns>
        public static bool UnlockCard(CardId cardId)
        {
            if (IsUnlocked(cardId))
            {
                return false;
            }

            Account.UnlockCard(cardId);
            return true;
        }

        /// <summary>
        /// The definition the account's level of the card yields: the archetype at level 0,
        /// else its resolved copy. Null for an id the database does not hold.
        /// </summary>
        public static CardDefinition GetResolved(CardId cardId)
        {
            return CardUpgradeResolver.Resolve(GlobalManager.CardDatabase.GetPrefab(cardId), GetLevel(cardId));
        }
    }
}
