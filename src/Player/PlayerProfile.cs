using System;
using System.Collections.Generic;
using UnityEngine;
using Utils;

namespace Player
{
    /// <summary>
    /// What the player keeps across campaigns - settings, tutorial progress, account-wide quests -
    /// saved as <c>profile.json</c> in the save root.
    /// </summary>
    [Serializable]
    public class PlayerProfile
    {
        private const string FileName = "profile.json";

        /// <summary>The profile read at boot; null before <see cref="LoadCurrent"/>.</summary>
        public static PlayerProfile Instance { get; private set; }

        public List<SettingEntry> Settings = new List<SettingEntry>();

        public List<string> CompletedTutorialStepIds = new List<string>();

        public bool SkipAllTutorials;

        public List<string> AccountWideQuestIds = new List<string>();

        public string MigratedLegacyCampaignId;

        [NonSerialized]
        private bool _dirty;

        /// <summary>Reads the profile file into <see cref="Instance"/>.</summary>
        public static void LoadCurrent()
        {
            Instance = ReadFromDisk();
        }

        /// <summary>The profile on disk, or a fresh one when there is none or it cannot be read. Never null.</summary>
        public static PlayerProfile ReadFromDisk()
        {
            PlayerProfile profile = null;

            if (FileManager.LoadFromFile(FileName, out string json))
            {
                try
                {
                    profile = JsonUtility.FromJson<PlayerProfile>(json);
                }
                catch (Exception exception)
                {
                    Debug.LogWarning($"PLAYER PROFILE : unreadable profile, a fresh one is used ({exception.Message})");
                }
            }

            return profile ?? new PlayerProfile();
        }

        public void SetMigratedLegacyCampaignId(string campaignId)
        {
            MigratedLegacyCampaignId = campaignId;
            _dirty = true;
        }

        /// <summary>
        /// Adds the single account's settings, tutorial progress and account-wide quests. A setting the
        /// profile already holds keeps the profile's value.
        /// </summary>
        public void MergeLegacy(List<SettingEntry> settings, List<string> tutorialStepIds, bool skipAllTutorials, IEnumerable<string> accountWideQuestIds)
        {
            if (settings != null)
            {
                foreach (SettingEntry entry in settings)
                {
                    if (GetSetting(entry.Key) == null)
                    {
                        Settings.Add(new SettingEntry { Key = entry.Key, Value = entry.Value });
                    }
                }
            }

            AddMissing(CompletedTutorialStepIds, tutorialStepIds);
            AddMissing(AccountWideQuestIds, accountWideQuestIds);
            SkipAllTutorials |= skipAllTutorials;
            _dirty = true;
        }

        public bool IsAccountWideQuestCompleted(string questId)
        {
            return AccountWideQuestIds.Contains(questId);
        }

        /// <summary>The stored value of a setting; null when it was never set.</summary>
        public string GetSetting(string key)
        {
            SettingEntry entry = Settings.Find(setting => setting.Key == key);
            return entry != null ? entry.Value : null;
        }

        public void SetSetting(string key, string value)
        {
            SettingEntry entry = Settings.Find(setting => setting.Key == key);
            if (entry == null)
            {
                Settings.Add(new SettingEntry { Key = key, Value = value });
            }
            else
            {
                entry.Value = value;
            }

            _dirty = true;
        }

        /// <summary>Marks the profile as changed, for a later SaveIfDirty.</summary>
        public void MarkDirty()
        {
            _dirty = true;
        }

        public bool Save()
        {
            if (!FileManager.WriteToFile(FileName, JsonUtility.ToJson(this, true)))
            {
                Debug.LogError("PLAYER PROFILE : the profile could not be written.");
                return false;
            }

            _dirty = false;
            return true;
        }

        public void SaveIfDirty()
        {
            if (_dirty)
            {
                Save();
            }
        }

        private static void AddMissing(List<string> target, IEnumerable<string> values)
        {
            if (values == null)
            {
                return;
            }

            foreach (string value in values)
            {
                if (!target.Contains(value))
                {
                    target.Add(value);
                }
            }
        }
    }
}
