using System;
using System.Collections.Generic;
using Cards.Shelves;
using Enums;
using Guild;
using Helpers;
using Managers;
using Player;
using Quests;
using Tutorial;
using UnityEngine;

namespace Campaigns
{
    /// <summary>
    /// Campaign testing mode. A campaign whose guild name is "testmode" - case-insensitive, after
    /// trimming whitespace - opens with its content already in hand:
    ///
    /// - every quest recorded complete, without reward;
    /// - every library shelf unlocked and every card of their decks collected;
    /// - every tutorial step completed;
    /// - the starting vault kit: 4000 gold, 100 tome pages, 1 lifestone, 1 action pendant, granted once.
    /// </summary>
    public static class CampaignTestMode
    {
        /// <summary>The guild name that puts a campaign in testing mode.</summary>
        public const string TestModeGuildName = "testmode";

        /// <summary>The vault content a test campaign starts with.</summary>
        static readonly (ItemId itemId, int amount)[] StartingKit =
        {
            (ItemId.ITEM_GOLD_COIN, 4000),
            (ItemId.ITEM_TOME_PAGES, 100),
            (ItemId.ITEM_LIFESTONE, 1),
            (ItemId.ITEM_ACTION_PENDANT, 1),
        };

        /// <summary>True when the name puts a campaign in testing mode - case-insensitive, after trimming whitespace.</summary>
        public static bool IsTestModeName(string guildName)
        {
            // Null never matches, while " TestMode " does.
            return guildName != null && string.Equals(guildName.Trim(), TestModeGuildName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Applies testing mode to a loaded campaign: returns a summary of what was completed or
        /// granted, or null when no campaign is loaded. The vault kit is granted only once.
        /// </summary>
        public static string Apply(AccountData accountData)
        {
            // Null rather than an empty summary when there is no loaded campaign.
            if (accountData == null || !accountData.IsLoaded)
                return null;

            int quests = CompleteQuests();
            int shelves = LibraryShelves.UnlockAll(accountData);
            int cards = OwnShelfCards();
            // Counts 0 steps when there is no TutorialManager.
            int tutorialSteps = TutorialManager.Instance != null ? TutorialManager.Instance.CompleteAllSteps() : 0;

            // The starting kit once per campaign - a reload of an existing save must not top the vault up again.
            string kit = accountData.TestMode ? "already granted" : GrantStartingKit();

            // Marked even when the kit was reported "not granted", so a later Apply will not try
            // to grant it again.
            accountData.MarkTestMode();
            accountData.Save();

            string summary = $"campaign {accountData.CampaignId} - quests {quests}, shelves {shelves}, cards {cards}, tutorial steps {tutorialSteps}, vault kit {kit}";
            Debug.Log($"CAMPAIGN_TEST_MODE : {summary}");
            return summary;
        }

        /// <summary>Adds the starting kit to the vault and lists what was granted.</summary>
        static string GrantStartingKit()
        {
            GuildLogic guildLogic = GlobalManager.GuildLogic;
            if (guildLogic == null)
            {
                Debug.LogWarning("CAMPAIGN_TEST_MODE : no GuildLogic, the vault kit was not granted.");
                return "not granted";
            }

            List<string> granted = new List<string>();
            // A failed item is logged and left out of the list, and the other items are still
            // added.
            foreach ((ItemId itemId, int amount) in StartingKit)
            {
                if (guildLogic.AddItem(itemId, amount))
                    granted.Add($"{amount} x {itemId}");
                else
                    Debug.LogWarning($"CAMPAIGN_TEST_MODE : {amount} x {itemId} could not be added to the vault.");
            }

            // "none" when every item failed.
            return granted.Count > 0 ? string.Join(", ", granted) : "none";
        }

        /// <summary>
        /// Completes every quest that is not account-wide and not yet completed: a quest with a
        /// StoryQuest goes through CompleteWithoutTurnIn, any other through Quest.SetAsCompleted.
        /// </summary>
        static int CompleteQuests()
        {
            Dictionary<Quest, StoryQuest> storyQuestByQuest = new Dictionary<Quest, StoryQuest>();
            // Inactive objects are included. When several StoryQuests share a Quest, the first one
            // found is used.
            foreach (StoryQuest storyQuest in UnityEngine.Object.FindObjectsByType<StoryQuest>(FindObjectsInactive.Include))
            {
                if (storyQuest.Quest != null && !storyQuestByQuest.ContainsKey(storyQuest.Quest))
                    storyQuestByQuest.Add(storyQuest.Quest, storyQuest);
            }

            int count = 0;
            foreach (Quest quest in UnityEngine.Object.FindObjectsByType<Quest>(FindObjectsInactive.Include))
            {
                // Already completed quests are skipped, so a repeated Apply counts only the quests
                // it newly completes.
                if (quest == null || string.IsNullOrEmpty(quest.Id) || quest.AccountWide || AccountDataHelper.IsQuestCompleted(quest))
                    continue;

                // A quest that throws is logged with itself as context and is not counted. It does
                // not stop the others.
                try
                {
                    if (storyQuestByQuest.TryGetValue(quest, out StoryQuest storyQuest))
                        storyQuest.CompleteWithoutTurnIn();
                    else
                        quest.SetAsCompleted(false);

                    count++;
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception, quest);
                }
            }

            return count;
        }

        /// <summary>Registers every card of every card database shelf as collected.</summary>
        static int OwnShelfCards()
        {
            int count = 0;
            foreach (LibraryShelfDefinition shelf in GlobalManager.CardDatabase.GetShelves())
            {
                foreach (Cards.CardDefinition card in GlobalManager.CardDatabase.GetCardsByShelf(shelf.Id))
                {
                    // The count holds only the UnlockCard calls that returned true, not every card
                    // visited.
                    if (card != null && Cards.Progression.CardCollection.UnlockCard(card.CardId))
                        count++;
                }
            }
            return count;
        }
    }
}
