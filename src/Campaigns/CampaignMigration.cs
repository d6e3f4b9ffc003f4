using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utils;
using Managers;
using Player;
using Quests;
using UnityEngine;

namespace Campaigns
{
    /// <summary>
    /// The one-time move from the single-account save - <c>accountData.json</c>
    /// with loose <c>runSnapshot*.json</c> files at the save root - to the
    /// campaign format: the existing account becomes campaign 1 in its own
    /// folder, its progression settings move to the shared profile, and the
    /// old files are removed.
    ///
    /// The settings fields that move to the profile are read through
    /// <see cref="LegacyAccountFields"/>.
    /// </summary>
    public static class CampaignMigration
    {
        private const string LegacyAccountFileName = "accountData.json";

        private const string LegacySnapshotPattern = "runSnapshot*.json";

        private const string QuestCompletedPrefix = "quest_completed_";

        /// <summary>
        /// Migrated when the old account file is still present. A crash between
        /// the index reaching disk and the last deletion leaves the old account
        /// file behind - which is why the index's presence, and not the account
        /// file's, says the migration already ran.
        /// </summary>
        public static void RunIfNeeded()
        {
            try
            {
                // With no old account file there is nothing to do, whether on a fresh install or
                // after a finished migration.
                if (!FileManager.Exists(LegacyAccountFileName))
                {
                    return;
                }

                // An index means the migration already wrote its campaign, so only the deletions
                // can remain.
                if (CampaignIndex.IndexFileExists())
                {
                    FinishCleanup();
                    return;
                }

                Migrate();
            }
            catch (Exception exception)
            {
                // Any exception leaves the old account file in place, so the next boot tries again
                // with the id kept in the profile.
                Debug.LogError($"CAMPAIGN_MIGRATION : failed, the single account is left in place for the next attempt. {exception}");
            }
        }

        private static void Migrate()
        {
            if (!FileManager.LoadFromFile(LegacyAccountFileName, out string json) || string.IsNullOrWhiteSpace(json))
            {
                Debug.LogWarning("CAMPAIGN_MIGRATION : the single account file cannot be read - nothing migrated.");
                return;
            }

            // The same JSON is read twice: into the narrow shape for fields moving to the profile,
            // and into the full save.
            LegacyAccountFields legacy = JsonUtility.FromJson<LegacyAccountFields>(json);
            AccountDataSave save = JsonUtility.FromJson<AccountDataSave>(json);

            if (legacy == null || save == null)
            {
                Debug.LogWarning("CAMPAIGN_MIGRATION : the single account file is not an account - nothing migrated.");
                return;
            }

            // ----- Profile first: the settings outlive any campaign.

            PlayerProfile profile = PlayerProfile.ReadFromDisk();

            // A write interrupted before the deletions below reruns with the same
            // id, so the folder and the profile describe one campaign, not two.
            string campaignId = CampaignIds.IsValid(profile.MigratedLegacyCampaignId)
                ? profile.MigratedLegacyCampaignId
                : CampaignIds.NewId();

            // The id is recorded before anything else is written, so a rerun reuses it.
            profile.SetMigratedLegacyCampaignId(campaignId);
            profile.MergeLegacy(legacy.Settings, legacy.CompletedTutorialStepIds, legacy.SkipAllTutorials, AccountWideQuestCompletions(legacy.Properties));

            // Throwing stops before the campaign or the index is written, so the next boot reruns
            // the whole migration.
            if (!profile.Save())
            {
                throw new IOException("the profile could not be written");
            }

            // ----- Then the campaign itself, into its folder.

            string campaignFolder = CampaignIndex.CampaignFolder(campaignId);
            string now = CampaignIndex.NowUtc();

            save.CampaignId = campaignId;
            // It is the only campaign at this point, so it takes slot 1.
            save.SlotIndex = 1;
            save.MigratedFromLegacy = true;

            // Timestamps already in the old save are kept; only missing ones become now.
            if (string.IsNullOrEmpty(save.CreatedUtc))
            {
                save.CreatedUtc = now;
            }

            if (string.IsNullOrEmpty(save.LastSessionUtc))
            {
                save.LastSessionUtc = now;
            }

            // Backfilled with the selected hero only when games were played. An account that never
            // played keeps an empty or null list.
            if (save.HeroesPlayed == null || save.HeroesPlayed.Count == 0)
            {
                if (save.TotalGamesPlayed > 0)
                {
                    save.HeroesPlayed = new List<Enums.HeroId> { save.SelectedHeroId };
                }
            }

            // No index exists yet, so a failed write here makes the next boot rerun `Migrate`
            // rather than the cleanup.
            if (!FileManager.WriteToFile(CampaignIndex.AccountFile(campaignId), JsonUtility.ToJson(save, true)))
            {
                throw new IOException("the campaign's account file could not be written");
            }

            int movedSnapshots = 0;

            // Copied, not moved: the originals go only after the index is written. Overwriting
            // lets a rerun replace earlier copies. A copy failure throws before the index is
            // written.
            foreach (string snapshot in LegacySnapshotFiles())
            {
                File.Copy(snapshot, Path.Combine(FileManager.FullPath(campaignFolder), Path.GetFileName(snapshot)), true);
                movedSnapshots++;
            }

            // ----- Lastly the index, which is what says the migration happened.

            CampaignIndex.Upsert(CampaignSummary.FromSave(save, campaignId));
            CampaignIndex.SetLastUsed(campaignId);
            // Writing the index is the step after which the migration counts as done.
            CampaignIndex.Save();

            Debug.Log($"CAMPAIGN_MIGRATION : the single account is now campaign {campaignId} in slot 1 ({movedSnapshots} snapshot file(s) moved).");

            DeleteOriginals();
        }

        private static void FinishCleanup()
        {
            // Deletes only when the profile names a valid migrated campaign whose account file
            // exists. Otherwise an unrelated root account file is kept.
            string campaignId = PlayerProfile.ReadFromDisk().MigratedLegacyCampaignId;

            if (!CampaignIds.IsValid(campaignId) || !FileManager.Exists(CampaignIndex.AccountFile(campaignId)))
            {
                Debug.LogWarning("CAMPAIGN_MIGRATION : an account file is at the root beside the campaign index, and no migrated campaign matches it - left in place.");
                return;
            }

            Debug.Log("CAMPAIGN_MIGRATION : finishing an interrupted migration - removing the single account's files.");

            DeleteOriginals();
        }

        private static void DeleteOriginals()
        {
            bool allDeleted = true;
            foreach (string snapshot in LegacySnapshotFiles().ToList())
            {
                try
                {
                    // A failed deletion is logged and the rest are still tried.
                    File.Delete(snapshot);
                }
                catch (Exception exception)
                {
                    allDeleted = false;
                    Debug.LogError($"CAMPAIGN_MIGRATION : failed to delete {snapshot}: {exception}");
                }
            }

            // The old account file goes last: while it stays, the next boot finishes the cleanup.
            if (allDeleted)
            {
                FileManager.Delete(LegacyAccountFileName);
            }
        }

        private static IEnumerable<string> LegacySnapshotFiles()
        {
            // Searched only at the top of the persistent data folder, including the `.bak` and
            // `.tmp` variants. `Distinct` drops a path listed by more than one pattern.
            string root = Application.persistentDataPath;

            // Materialized: the files listed are deleted afterwards.
            return new[] { LegacySnapshotPattern, LegacySnapshotPattern + ".bak", LegacySnapshotPattern + ".tmp" }
                .SelectMany(pattern => Directory.GetFiles(root, pattern))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// The account-wide quests completed in the old account's property list.
        /// </summary>
        private static IEnumerable<string> AccountWideQuestCompletions(List<PropertyEntry> properties)
        {
            if (properties == null)
            {
                yield break;
            }

            // Only `Quest` objects loaded when this runs, including inactive ones, decide which
            // quests are account-wide.
            HashSet<string> accountWide = new HashSet<string>(
                UnityEngine.Object.FindObjectsByType<Quest>(FindObjectsInactive.Include, FindObjectsSortMode.None)
                    .Where(quest => quest != null && quest.AccountWide && !string.IsNullOrEmpty(quest.Id))
                    .Select(quest => quest.Id));

            foreach (PropertyEntry entry in properties)
            {
                // A completed quest is a property keyed with the prefix whose value is above zero.
                if (entry == null || entry.Value <= 0 || entry.Key == null || !entry.Key.StartsWith(QuestCompletedPrefix, StringComparison.Ordinal))
                {
                    continue;
                }

                // The quest id is the key without the prefix, so "quest_completed_q" gives "q".
                string questId = entry.Key.Substring(QuestCompletedPrefix.Length);

                if (accountWide.Contains(questId))
                {
                    yield return questId;
                }
            }
        }

        /// <summary>The old account's fields that move to the shared profile.</summary>
        [System.Serializable]
        private class LegacyAccountFields
        {
            /// <summary>
            /// `JsonUtility` maps by field name, so these names must match the old account file's
            /// keys.
            /// </summary>
            public List<SettingEntry> Settings;

            public List<string> CompletedTutorialStepIds;

            public bool SkipAllTutorials;

            public List<PropertyEntry> Properties;
        }
    }
}
