using System.Collections.Generic;
using Enums;
using Player;

namespace Campaigns
{
    /// <summary>Builds index entries from saved campaign state.</summary>
    public static class CampaignSummary
    {
        /// <summary>Assigned by CampaignBootstrap at boot: the milestones are configured there.</summary>
        public static CampaignConfig Config { get; set; }

        public static CampaignIndexEntry FromSave(AccountDataSave save, string campaignId)
        {
            // `save` must be non-null. The slot is copied as stored, even 0 or a clash, and index
            // reconciliation settles it.
            return new CampaignIndexEntry
            {
                CampaignId = campaignId,
                Slot = save.SlotIndex,
                GuildName = save.GuildName,
                PrestigeLevel = save.GuildLevel,
                Act = ActOf(save),
                Heroes = save.HeroesPlayed != null ? new List<HeroId>(save.HeroesPlayed) : new List<HeroId>(),
                PlayTimeSeconds = save.PlayTimeSeconds,
                LastSessionUtc = save.LastSessionUtc,
                CreatedUtc = save.CreatedUtc
            };
        }

        /// <summary>The act a campaign has reached, from one save.</summary>
        public static int ActOf(AccountDataSave save)
        {
            // A null save is at act 1.
            return save != null ? ActOf(questId => IsQuestCompletedIn(save, questId)) : 1;
        }

        /// <summary>
        /// The act a campaign has reached: the highest act whose milestone
        /// quest is completed.
        /// </summary>
        public static int ActOf(System.Func<string, bool> isQuestCompleted)
        {
            int act = 1;

            if (Config == null || isQuestCompleted == null)
            {
                return act;
            }

            // The result does not depend on milestone order: it is the highest act among completed
            // milestones. With act 2 completed and act 3 not, it returns 2. Without a config, it
            // returns 1.
            foreach (CampaignActMilestone milestone in Config.ActMilestones)
            {
                if (milestone != null && !string.IsNullOrEmpty(milestone.QuestId) && milestone.Act > act && isQuestCompleted(milestone.QuestId))
                {
                    act = milestone.Act;
                }
            }

            return act;
        }

        private static bool IsQuestCompletedIn(AccountDataSave save, string questId)
        {
            // An account-wide completion in the loaded profile counts for every campaign. This
            // only applies once `PlayerProfile.Instance` exists.
            if (PlayerProfile.Instance != null && PlayerProfile.Instance.IsAccountWideQuestCompleted(questId))
            {
                return true;
            }

            if (save.Properties == null)
            {
                return false;
            }

            // Must stay equal to the migration's completed-quest prefix, or migrated completions
            // stop being read.
            string token = "quest_completed_" + questId;

            foreach (PropertyEntry entry in save.Properties)
            {
                if (entry != null && entry.Key == token && entry.Value > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A blank guild name, or the default "The Guild", counts as unnamed.
        /// </summary>
        public static bool IsUnnamed(string guildName)
        {
            // The comparison is exact after trimming, so "the guild" in another case counts as
            // named.
            return string.IsNullOrWhiteSpace(guildName) || guildName.Trim() == "The Guild";
        }
    }
}
