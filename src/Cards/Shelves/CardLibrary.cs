using System;
using System.Collections.Generic;
using Cards.Progression;
using Cards.Upgrades;
using Enums;
using Guild;
using Guild.Alchemy;
using Managers;
using Player;
using UnityEngine;

namespace Cards.Shelves
{
    /// <summary>
    /// The rules of the library, and the whole of them: what a shelf holds for a hero,
    /// what it costs, and the spends that follow from it. Static, not wired into anything:
    /// an interface decides WHEN to ask, this decides HOW - so the cost of a researched card
    /// lives in exactly one place.
    ///
    /// A successful research of either kind always obtains an empty (unlocked, not upgraded)
    /// archetype; the targeted one obtains IT and no other, the random one any locked card
    /// of the shelf of that hero that the account doesn't own yet.
    /// </summary>
    public static class CardLibrary
    {
        /// <summary>
        /// Every successful research, whatever interface asked for it - the single hook
        /// listeners subscribe to.
        /// </summary>
        public static event Action<LibraryResearchEvent> OnCardResearched;

        /// <summary>
        /// Every successful upgrade, whatever interface asked for it - the single hook
        /// listeners subscribe to.
        /// </summary>
        public static event Action<LibraryUpgradeEvent> OnCardUpgraded;

        /// <summary>
        /// The cards of a hero's shelf, locked or not, in the card database's own order.
        /// </summary>
        public static List<CardDefinition> GetCardsOf(LibraryShelfDefinition shelf, HeroId heroId)
        {
            var cardDefinitions = new List<CardDefinition>();
            if (shelf == null)
            {
                return cardDefinitions;
            }

            // The database's shelf order is kept, and only cards of exactly this hero are taken.
            foreach (CardDefinition cardDefinition in GlobalManager.CardDatabase.GetCardsByShelf(shelf.Id))
            {
                if (cardDefinition.HeroId == heroId)
                {
                    cardDefinitions.Add(cardDefinition);
                }
            }

            return cardDefinitions;
        }

        /// <summary>
        /// The cards a random research may obtain: the shelf of this hero, minus what the
        /// account already owns.
        /// </summary>
        public static List<CardDefinition> GetCardsToDiscover(LibraryShelfDefinition shelf, HeroId heroId)
        {
            List<CardDefinition> cardDefinitions = GetCardsOf(shelf, heroId);
            // Ownership is per account, so a card unlocked by any means is never offered again.
            cardDefinitions.RemoveAll(cardDefinition => CardCollection.IsUnlocked(cardDefinition.CardId));
            return cardDefinitions;
        }

        /// <summary>
        /// The shelf's progression for a hero: what the account owns and what the shelf
        /// holds for that hero ("4/16"). A hero with no card on the shelf shows "0/0".
        /// </summary>
        public static (int Unlocked, int Total) GetProgress(LibraryShelfDefinition shelf, HeroId heroId)
        {
            List<CardDefinition> cardDefinitions = GetCardsOf(shelf, heroId);
            int unlocked = 0;
            foreach (CardDefinition cardDefinition in cardDefinitions)
            {
                if (CardCollection.IsUnlocked(cardDefinition.CardId))
                {
                    unlocked++;
                }
            }
            // Both counts come from the same list : 4 owned among 16 gives (4, 16), and no card
            // for the hero gives (0, 0).
            return (unlocked, cardDefinitions.Count);
        }

        /// <summary>
        /// What the targeted research of a card asks for: its own override when it carries
        /// one, else its shelf's cost. Null = the card is not on any shelf, so it cannot be
        /// the target of a research at all.
        /// </summary>
        public static LibraryCost GetTargetedCost(CardDefinition cardDefinition)
        {
            if (cardDefinition == null)
            {
                return null;
            }
            // An override that is present but unset falls back to the shelf's cost.
            if (cardDefinition.TargetedResearchCostOverride != null && cardDefinition.TargetedResearchCostOverride.IsSet)
            {
                return cardDefinition.TargetedResearchCostOverride;
            }

            LibraryShelfDefinition shelf = GlobalManager.CardDatabase.GetShelfOf(cardDefinition.CardId);
            return shelf != null ? shelf.TargetedResearchCost : null;
        }

        /// <summary>
        /// What upgrading to the given level asks for: the level's own override when it
        /// carries one, else its shelf's cost for that level. Null when the card isn't on
        /// any shelf, or the level is out of range / has no cost set.
        /// </summary>
        public static LibraryCost GetUpgradeCost(CardDefinition cardDefinition, int level)
        {
            CardUpgradeLevel upgradeLevel = cardDefinition != null ? cardDefinition.GetUpgradeLevel(level) : null;
            if (upgradeLevel == null)
            {
                return null;
            }
            // Same rule per level : a set level cost wins, otherwise the shelf's cost for that
            // level applies.
            if (upgradeLevel.Cost != null && upgradeLevel.Cost.IsSet)
            {
                return upgradeLevel.Cost;
            }

            LibraryShelfDefinition shelf = GlobalManager.CardDatabase.GetShelfOf(cardDefinition.CardId);
            LibraryCost cost = shelf != null ? shelf.GetUpgradeCost(level) : null;
            // An unset shelf cost comes back as null, so callers only ever see null or a set cost.
            return cost != null && cost.IsSet ? cost : null;
        }

        /// <summary>
        /// Whether the card's owned level is the highest its archetype can be upgraded to.
        /// No card at all counts as at max: there is nothing to upgrade.
        /// </summary>
        public static bool IsAtMaxLevel(CardDefinition cardDefinition)
        {
            // Compares the account's owned level : owned 3 with a max of 3 is at max.
            return cardDefinition == null || CardCollection.GetLevel(cardDefinition.CardId) >= cardDefinition.MaxUpgradeLevel;
        }

        /// <summary>
        /// Whether the account holds enough of every ingredient the cost asks for. An unset
        /// cost is never payable: a research with nothing to spend is a bug to surface, not
        /// a free card.
        /// </summary>
        public static bool CanPay(LibraryCost cost)
        {
            if (cost == null || !cost.IsSet)
            {
                return false;
            }

            // Checked against the summed totals, so an item split over two rows must be held in
            // its combined quantity : rows of 2 and 3 need 5.
            foreach ((ItemId id, int quantity) in cost.GetTotals())
            {
                if (GlobalManager.GuildLogic.GetItemQuantity(id) < quantity)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Whether a random research could succeed right now, and why not if it can't: an
        /// account loaded, the shelf known and unlocked, something left to find, a cost that
        /// is set and covered.
        /// </summary>
        public static LibraryResearchResult CheckRandomResearch(LibraryShelfDefinition shelf, HeroId heroId)
        {
            // Checks run in this order and the first failure is the reason reported. A locked
            // shelf reads SHELF_LOCKED even if the cost couldn't be paid either.
            if (GlobalManager.GameContext == null || GlobalManager.GameContext.AccountData == null)
            {
                return LibraryResearchResult.NO_ACCOUNT;
            }
            if (shelf == null)
            {
                return LibraryResearchResult.UNKNOWN_SHELF;
            }
            if (!LibraryShelves.IsUnlocked(shelf.Id))
            {
                return LibraryResearchResult.SHELF_LOCKED;
            }
            // Checked before the cost, so a finished shelf reads NOTHING_TO_DISCOVER whatever the
            // account holds.
            if (GetCardsToDiscover(shelf, heroId).Count == 0)
            {
                return LibraryResearchResult.NOTHING_TO_DISCOVER;
            }
            if (!shelf.RandomResearchCost.IsSet)
            {
                return LibraryResearchResult.NO_COST;
            }
            if (!CanPay(shelf.RandomResearchCost))
            {
                return LibraryResearchResult.CANNOT_PAY;
            }

            return LibraryResearchResult.OK;
        }

        /// <summary>
        /// Whether the targeted research of a card could succeed right now, and why not if
        /// it can't. Mirrors <see cref="CheckRandomResearch"/>.
        /// </summary>
        public static LibraryResearchResult CheckTargetedResearch(CardDefinition cardDefinition)
        {
            if (GlobalManager.GameContext == null || GlobalManager.GameContext.AccountData == null)
            {
                return LibraryResearchResult.NO_ACCOUNT;
            }

            // A null card and a card on no shelf both end here as NOT_ON_SHELF.
            LibraryShelfDefinition shelf = cardDefinition != null ? GlobalManager.CardDatabase.GetShelfOf(cardDefinition.CardId) : null;
            if (shelf == null)
            {
                return LibraryResearchResult.NOT_ON_SHELF;
            }
            if (!LibraryShelves.IsUnlocked(shelf.Id))
            {
                return LibraryResearchResult.SHELF_LOCKED;
            }
            // An owned card cannot be researched again, whatever its level.
            if (CardCollection.IsUnlocked(cardDefinition.CardId))
            {
                return LibraryResearchResult.ALREADY_OWNED;
            }

            LibraryCost cost = GetTargetedCost(cardDefinition);
            if (cost == null || !cost.IsSet)
            {
                return LibraryResearchResult.NO_COST;
            }
            if (!CanPay(cost))
            {
                return LibraryResearchResult.CANNOT_PAY;
            }

            return LibraryResearchResult.OK;
        }

        /// <summary>
        /// Whether an upgrade of a card could succeed right now, and why not if it can't:
        /// an account loaded, the card owned, the level below the max, the level's
        /// requirements met, a cost that is set and covered.
        /// </summary>
        public static LibraryUpgradeResult CheckUpgrade(CardDefinition cardDefinition)
        {
            AccountData accountData = GlobalManager.GameContext != null ? GlobalManager.GameContext.AccountData : null;
            if (accountData == null)
            {
                return LibraryUpgradeResult.NO_ACCOUNT;
            }

            // A null card reads as not owned.
            if (cardDefinition == null || !CardCollection.IsUnlocked(cardDefinition.CardId))
            {
                return LibraryUpgradeResult.NOT_OWNED;
            }
            // Checked before reading the next level, so the level + 1 below never exceeds
            // MaxUpgradeLevel.
            if (IsAtMaxLevel(cardDefinition))
            {
                return LibraryUpgradeResult.AT_MAX;
            }

            // The next level to reach : owned level 2 asks for level 3's requirements and cost.
            int level = CardCollection.GetLevel(cardDefinition.CardId) + 1;
            if (!cardDefinition.GetUpgradeLevel(level).RequirementsMet(accountData))
            {
                return LibraryUpgradeResult.REQUIREMENTS_NOT_MET;
            }

            LibraryCost cost = GetUpgradeCost(cardDefinition, level);
            if (cost == null || !cost.IsSet)
            {
                return LibraryUpgradeResult.NO_COST;
            }
            if (!CanPay(cost))
            {
                return LibraryUpgradeResult.CANNOT_PAY;
            }

            return LibraryUpgradeResult.OK;
        }

        /// <summary>
        /// The random research: checks, spends, obtains a random not-yet-owned card of the
        /// hero's shelf - an empty archetype: unlocked, not upgraded.
        /// </summary>
        public static LibraryResearchResult TryResearchRandom(LibraryShelfDefinition shelf, HeroId heroId, out CardDefinition obtained)
        {
            obtained = null;

            LibraryResearchResult check = CheckRandomResearch(shelf, heroId);
            if (check != LibraryResearchResult.OK)
            {
                return Refuse(check, $"random research of {(shelf != null ? shelf.Id.ToString() : "<no shelf>")} for {heroId}");
            }

            // Rebuilt after the check, which guaranteed this list isn't empty.
            List<CardDefinition> toDiscover = GetCardsToDiscover(shelf, heroId);
            // Clamped so a swapped RandomIndex returning an index out of range still picks a valid
            // card : 5 with 3 candidates gives index 2.
            int index = Mathf.Clamp(RandomIndex(toDiscover.Count), 0, toDiscover.Count - 1);
            return Complete(LibraryResearchType.RANDOM, shelf, heroId, toDiscover[index], shelf.RandomResearchCost, out obtained);
        }

        /// <summary>
        /// The targeted research of a card: checks, spends, obtains the card - and the shelf
        /// the spend is drawn from is found from the card itself.
        /// </summary>
        public static LibraryResearchResult TryResearchTargeted(CardDefinition cardDefinition)
        {
            LibraryResearchResult check = CheckTargetedResearch(cardDefinition);
            if (check != LibraryResearchResult.OK)
            {
                return Refuse(check, $"targeted research of {(cardDefinition != null ? cardDefinition.CardId.ToString() : "<no card>")}");
            }

            // Never null here, since the check refused any card on no shelf.
            LibraryShelfDefinition shelf = GlobalManager.CardDatabase.GetShelfOf(cardDefinition.CardId);
            return Complete(LibraryResearchType.TARGETED, shelf, cardDefinition.HeroId, cardDefinition, GetTargetedCost(cardDefinition), out _);
        }

        /// <summary>
        /// The upgrade of a card: checks, spends the level's cost, raises the level, saves -
        /// in this order: the save happens only once both the spend and the level hold.
        /// </summary>
        public static LibraryUpgradeResult TryUpgrade(CardDefinition cardDefinition)
        {
            LibraryUpgradeResult check = CheckUpgrade(cardDefinition);
            if (check != LibraryUpgradeResult.OK)
            {
                Debug.Log($"CARD_LIBRARY : upgrade of {(cardDefinition != null ? cardDefinition.CardId.ToString() : "<no card>")} refused - {check}");
                return check;
            }

            int level = CardCollection.GetLevel(cardDefinition.CardId) + 1;
            // Read once and reused for the spend, the telemetry and the event, so all three carry
            // the same numbers.
            List<(ItemId Id, int Quantity)> totals = GetUpgradeCost(cardDefinition, level).GetTotals();

            // Paid before the level is written. A failed spend leaves the level unchanged, with
            // the ingredients already paid put back.
            if (!Pay(totals))
            {
                Debug.Log($"CARD_LIBRARY : upgrade of {cardDefinition.CardId}: a spend failed after the check - {LibraryUpgradeResult.CANNOT_PAY}");
                return LibraryUpgradeResult.CANNOT_PAY;
            }

            AccountData accountData = GlobalManager.GameContext.AccountData;
            accountData.SetCardLevel(cardDefinition.CardId, level);
            accountData.Save();

            Debug.Log($"CARD_LIBRARY : {cardDefinition.CardId} upgraded to level {level}");
            Telemetry.TelemetryManager.RecordCardUpgrade(cardDefinition.CardId, cardDefinition.HeroId, level, totals);

            // Raised last, once the level is saved.
            OnCardUpgraded?.Invoke(new LibraryUpgradeEvent(cardDefinition, level, totals));
            return LibraryUpgradeResult.OK;
        }

        private static LibraryResearchResult Complete(LibraryResearchType type, LibraryShelfDefinition shelf, HeroId heroId, CardDefinition card, LibraryCost cost, out CardDefinition obtained)
        {
            obtained = null;

            // Totals rather than raw rows, so rows of the same item are spent as one bill.
            List<(ItemId Id, int Quantity)> totals = cost.GetTotals();
            // Spend first; on failure nothing is unlocked and nothing is saved.
            if (!Pay(totals))
            {
                return Refuse(LibraryResearchResult.CANNOT_PAY, $"{type} research of {card.CardId}: a spend failed after the check");
            }

            // Unlocked and saved before telemetry and listeners hear of it.
            CardCollection.UnlockCard(card.CardId);
            GlobalManager.GameContext.AccountData.Save();

            Debug.Log($"CARD_LIBRARY : {type} research of shelf {shelf.Id} for {heroId} obtained {card.CardId}");
            Telemetry.TelemetryManager.RecordCardResearch(type, shelf.Id, heroId, card.CardId, totals);

            // The event carries the COST APPLIED, so a listener never recomputes it.
            OnCardResearched?.Invoke(new LibraryResearchEvent(type, shelf, heroId, card, totals));

            // Set only on success, so a refusal always leaves obtained null.
            obtained = card;
            return LibraryResearchResult.OK;
        }

        /// <summary>
        /// Spends ingredient by ingredient, refunding the ones already spent if one fails.
        /// </summary>
        private static bool Pay(List<(ItemId Id, int Quantity)> totals)
        {
            GuildLogic guild = GlobalManager.GuildLogic;
            // Only ingredients whose spend succeeded enter this list, so the failing one is never
            // refunded.
            var spent = new List<(ItemId Id, int Quantity)>();

            foreach ((ItemId id, int quantity) in totals)
            {
                if (!guild.SpendItem(id, quantity))
                {
                    Debug.LogError($"CARD_LIBRARY : failed to spend {quantity}x {id}; putting back what was spent.");
                    foreach ((ItemId refundedId, int refundedQuantity) in spent)
                    {
                        guild.RefundItem(refundedId, refundedQuantity);
                    }
                    return false;
                }
                spent.Add((id, quantity));
            }

            return true;
        }

        private static LibraryResearchResult Refuse(LibraryResearchResult result, string what)
        {
            Debug.Log($"CARD_LIBRARY : {what} refused - {result}");
            return result;
        }

        /// <summary>
        /// Which card a random research obtains, given how many it may choose from. Random
        /// by default - the seam a test swaps.
        /// </summary>
        public static Func<int, int> RandomIndex = count => UnityEngine.Random.Range(0, count);
    }
}
