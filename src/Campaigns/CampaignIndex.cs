/*
 * Keeps the menu's campaign list in memory and in a JSON index file, and keeps that list in step
 * with the campaign folders on disk. Load reads and cleans the file. Reconcile then drops entries
 * whose account file is gone, adds back folders the index misses, separates campaigns sharing a
 * slot and repairs the last-used id. The file is rewritten only when something changed. Upsert,
 * Remove and SetLastUsed change memory only, so callers follow them with Save.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Utils;
using Enums;
using UnityEngine;

namespace Campaigns
{
    /// <summary>
    /// One campaign's entry in the index - everything the main menu needs to
    /// show a slot, without opening the campaign.
    /// </summary>
    [System.Serializable]
    public class CampaignIndexEntry
    {
        public string CampaignId;

        public int Slot;

        public string GuildName;

        public int PrestigeLevel;

        /// <summary>The act the campaign has reached, derived from its quests.</summary>
        public int Act = 1;

        public List<HeroId> Heroes = new List<HeroId>();

        public double PlayTimeSeconds;

        public string LastSessionUtc;

        public string CreatedUtc;

        /// <summary>
        /// Missing or unparsable timestamps become DateTime.MinValue, so such campaigns count as
        /// the oldest wherever entries are sorted by time.
        /// </summary>
        public DateTime LastSession
        {
            get
            {
                return CampaignIndex.ParseUtc(LastSessionUtc);
            }
        }

        public DateTime Created
        {
            get
            {
                return CampaignIndex.ParseUtc(CreatedUtc);
            }
        }
    }

    [System.Serializable]
    public class CampaignIndexSave
    {
        public int Version = 1;

        public string LastUsedCampaignId;

        public List<CampaignIndexEntry> Campaigns = new List<CampaignIndexEntry>();
    }

    /// <summary>
    /// The menu's directory of campaign slots, kept at
    /// <c>campaigns/index.json</c> in the save root. It carries only what a
    /// slot displays; per-campaign detail opens on demand.
    /// </summary>
    public static class CampaignIndex
    {
        public const string FolderName = "campaigns";

        public const string AccountFileName = "accountData.json";

        public static readonly string IndexFileName = FolderName + "/index.json";

        /// <summary>
        /// The single in-memory copy that every member reads and writes; Load replaces it
        /// wholesale.
        /// </summary>
        private static CampaignIndexSave _data = new CampaignIndexSave();

        public static IReadOnlyList<CampaignIndexEntry> Entries { get { return _data.Campaigns; } }

        public static bool HasCampaigns { get { return _data.Campaigns.Count > 0; } }

        public static string LastUsedCampaignId { get { return _data.LastUsedCampaignId; } }

        public static CampaignIndexEntry LastUsed { get { return Find(_data.LastUsedCampaignId); } }

        public static string CampaignFolder(string campaignId)
        {
            return FolderName + "/" + campaignId;
        }

        public static string AccountFile(string campaignId)
        {
            return CampaignFolder(campaignId) + "/" + AccountFileName;
        }

        public static bool IndexFileExists()
        {
            return FileManager.Exists(IndexFileName);
        }

        /// <summary>
        /// Null or empty ids return null without scanning; otherwise this returns the first entry
        /// with that exact id.
        /// </summary>
        public static CampaignIndexEntry Find(string campaignId)
        {
            if (string.IsNullOrEmpty(campaignId))
            {
                return null;
            }

            return Entries.FirstOrDefault(entry => entry.CampaignId == campaignId);
        }

        public static CampaignIndexEntry FindBySlot(int slot)
        {
            return Entries.FirstOrDefault(entry => entry.Slot == slot);
        }

        /// <summary>The lowest slot, within the configured count, holding no campaign; 0 when all are taken.</summary>
        public static int LowestFreeSlot(int slotCount)
        {
            // Scans slots 1 to slotCount in order; with slots 1, 2 and 4 taken and a count of 5,
            // it returns 3.
            for (int slot = 1; slot <= slotCount; slot++)
            {
                if (FindBySlot(slot) == null)
                {
                    return slot;
                }
            }

            return 0;
        }

        /// <summary>The menu shows at least the configured slots, and always every campaign found in the folder.</summary>
        public static int ListedSlotCount(int slotCount)
        {
            // Campaigns above the configured count stay visible: with 5 configured and a campaign
            // in slot 7, the menu lists 7 slots.
            int highestSlot = _data.Campaigns.Count > 0 ? _data.Campaigns.Max(entry => entry.Slot) : 0;

            return Math.Max(slotCount, highestSlot);
        }

        /// <summary>
        /// Reads the index, rebuilding it from the campaign folders when it is
        /// missing, unreadable or out of step with what is on disk.
        /// </summary>
        /// <param name="expectedWithoutFile">A campaign that may not have written its first save yet - not an orphan.</param>
        public static void Load(string expectedWithoutFile = null)
        {
            // A missing or unreadable file sets this, which forces the rebuilt index to be saved
            // even when reconciliation changes nothing.
            bool changed = false;

            if (FileManager.LoadFromFile(IndexFileName, out string json) && TryParse(json, out CampaignIndexSave parsed))
            {
                _data = parsed;
            }
            else
            {
                // A missing file is the normal first-run case and stays silent; only a file that
                // exists but cannot be parsed is warned about.
                if (IndexFileExists())
                {
                    Debug.LogWarning("CAMPAIGN_INDEX : index unreadable, rebuilding it from the campaign folders.");
                }

                _data = new CampaignIndexSave();
                changed = true;
            }

            // Runs after both branches, so a freshly created empty index is filled from whatever
            // campaign folders exist.
            changed |= Reconcile(expectedWithoutFile);

            if (changed)
            {
                Save();
            }
        }

        private static bool TryParse(string json, out CampaignIndexSave data)
        {
            data = null;

            // Blank text counts as unreadable, which makes Load rebuild the index.
            if (string.IsNullOrWhiteSpace(json))
            {
                return false;
            }

            try
            {
                data = JsonUtility.FromJson<CampaignIndexSave>(json);
            }
            catch (Exception exception)
            {
                Debug.LogWarning("CAMPAIGN_INDEX : unreadable index (" + exception.Message + ")");
                return false;
            }

            if (data == null)
            {
                return false;
            }

            if (data.Campaigns == null)
            {
                data.Campaigns = new List<CampaignIndexEntry>();
            }

            // Entries lacking a well-formed id are dropped, so every later lookup and file path
            // works on valid ids; null hero lists are then replaced so readers need no null check.
            data.Campaigns.RemoveAll(entry => entry == null || !CampaignIds.IsValid(entry.CampaignId));

            foreach (CampaignIndexEntry entry in data.Campaigns)
            {
                if (entry.Heroes == null)
                {
                    entry.Heroes = new List<HeroId>();
                }
            }

            return true;
        }

        private static bool Reconcile(string expectedWithoutFile)
        {
            bool changed = false;

            // Entries whose save file is gone.
            foreach (CampaignIndexEntry entry in _data.Campaigns.ToList())
            {
                // The campaign named by the caller is kept even without an account file, since it
                // may not have saved yet. The loop walks a copy of the list because entries are
                // removed from the original inside it.
                if (entry.CampaignId == expectedWithoutFile)
                {
                    continue;
                }

                if (!FileManager.Exists(AccountFile(entry.CampaignId)))
                {
                    Debug.LogWarning($"CAMPAIGN_INDEX : campaign {entry.CampaignId} (slot {entry.Slot}) has no file any more - dropped.");
                    _data.Campaigns.Remove(entry);
                    changed = true;
                }
            }

            // Campaign folders the index does not know about.
            foreach (string campaignId in ListCampaignFolders())
            {
                // Folders already listed, including ones re-added earlier in this loop, are
                // skipped. An unreadable folder is logged and left out of the index but not
                // deleted.
                if (Find(campaignId) != null)
                {
                    continue;
                }

                if (!TryReadCampaign(campaignId, out AccountDataSave save))
                {
                    Debug.LogWarning($"CAMPAIGN_INDEX : folder {campaignId} holds no readable campaign - ignored.");
                    continue;
                }

                // The new entry takes the slot stored in the save, which may collide with another
                // campaign; ResolveSlotConflicts below settles that.
                CampaignIndexEntry entry = CampaignSummary.FromSave(save, campaignId);
                _data.Campaigns.Add(entry);

                Debug.LogWarning($"CAMPAIGN_INDEX : campaign {campaignId} was not listed - added back in slot {entry.Slot}.");
                changed = true;
            }

            changed |= ResolveSlotConflicts();

            // When the last-used id is missing or points at a dropped campaign, the campaign with
            // the latest session takes its place, or null when none remain.
            if (Find(_data.LastUsedCampaignId) == null)
            {
                string resumed = MostRecentSession()?.CampaignId;

                if (resumed != _data.LastUsedCampaignId)
                {
                    _data.LastUsedCampaignId = resumed;
                    changed = true;
                }
            }

            return changed;
        }

        /// <summary>
        /// Each slot holds at most one campaign. The most recently created
        /// keeps a contested slot; the others, and any campaign below slot 1,
        /// move into the lowest free one.
        /// </summary>
        private static bool ResolveSlotConflicts()
        {
            bool changed = false;

            HashSet<int> taken = new HashSet<int>();

            // The newest claims its slot first; the older ones are displaced.
            List<CampaignIndexEntry> byAge = _data.Campaigns.OrderByDescending(entry => entry.Created).ToList();
            List<CampaignIndexEntry> displaced = new List<CampaignIndexEntry>();

            foreach (CampaignIndexEntry entry in byAge)
            {
                // Walking newest first, the first entry to claim a slot keeps it; later claimants
                // and slots below 1 are displaced. For example, A (slot 2, newest), B (slot 2,
                // older) and C (slot 0) give taken {2} and displaced B then C, so B moves to slot
                // 1 and C to slot 3.
                if (entry.Slot < 1 || !taken.Add(entry.Slot))
                {
                    displaced.Add(entry);
                }
            }

            foreach (CampaignIndexEntry entry in displaced)
            {
                int slot = 1;

                // The search has no upper bound, so a displaced campaign may land beyond the
                // configured slot count; ListedSlotCount still shows it.
                while (taken.Contains(slot))
                {
                    slot++;
                }

                Debug.LogWarning($"CAMPAIGN_INDEX : campaign {entry.CampaignId} claimed slot {entry.Slot}, which another campaign holds - moved to slot {slot}.");

                entry.Slot = slot;
                taken.Add(slot);
                changed = true;
            }

            // Leaves the list ordered by slot, whether or not anything moved.
            _data.Campaigns.Sort((a, b) => a.Slot.CompareTo(b.Slot));

            return changed;
        }

        private static CampaignIndexEntry MostRecentSession()
        {
            // Ties, such as several campaigns with no readable session time, keep their list order
            // because OrderByDescending is stable.
            return _data.Campaigns.OrderByDescending(entry => entry.LastSession).FirstOrDefault();
        }

        /// <summary>The campaign ids present as folders in the save root.</summary>
        public static IEnumerable<string> ListCampaignFolders()
        {
            string root = FileManager.FullPath(FolderName);

            string[] folders;

            // An iterator cannot yield inside a try that has a catch clause, so the directory is
            // listed inside the try and names are yielded after it. The listing runs only when
            // enumeration starts, not when the method is called.
            try
            {
                if (!Directory.Exists(root))
                {
                    yield break;
                }

                folders = Directory.GetDirectories(root);
            }
            catch (Exception exception)
            {
                Debug.LogError($"CAMPAIGN_INDEX : failed to list {root}: {exception}");
                yield break;
            }

            foreach (string folder in folders)
            {
                string name = Path.GetFileName(folder);

                if (CampaignIds.IsValid(name))
                {
                    yield return name;
                }
            }
        }

        public static bool TryReadCampaign(string campaignId, out AccountDataSave save)
        {
            save = null;

            // A missing, empty or malformed account file all return false with save left null;
            // only a parse exception is logged.
            if (!FileManager.LoadFromFile(AccountFile(campaignId), out string json) || string.IsNullOrWhiteSpace(json))
            {
                return false;
            }

            try
            {
                save = JsonUtility.FromJson<AccountDataSave>(json);
            }
            catch (Exception exception)
            {
                Debug.LogWarning($"CAMPAIGN_INDEX : unreadable campaign file for {campaignId} ({exception.Message})");
                return false;
            }

            return save != null;
        }

        public static void Save()
        {
            // Sorting by slot before writing keeps the file in menu order, whatever order entries
            // were added in.
            _data.Campaigns.Sort((a, b) => a.Slot.CompareTo(b.Slot));

            FileManager.WriteToFile(IndexFileName, JsonUtility.ToJson(_data, true));
        }

        public static void Upsert(CampaignIndexEntry entry)
        {
            // Entries without a valid id are ignored, which matches what TryParse would drop on
            // the next load. An entry with the same id is replaced, a new one is appended, and
            // nothing is written to disk.
            if (entry == null || !CampaignIds.IsValid(entry.CampaignId))
            {
                return;
            }

            int position = _data.Campaigns.FindIndex(existing => existing.CampaignId == entry.CampaignId);

            if (position >= 0)
            {
                _data.Campaigns[position] = entry;
            }
            else
            {
                _data.Campaigns.Add(entry);
            }
        }

        public static void Remove(string campaignId)
        {
            _data.Campaigns.RemoveAll(entry => entry.CampaignId == campaignId);

            // Removing the last-used campaign passes that role to the campaign with the latest
            // session, or null when none remain; as with Upsert, Save must follow.
            if (_data.LastUsedCampaignId == campaignId)
            {
                _data.LastUsedCampaignId = MostRecentSession()?.CampaignId;
            }
        }

        public static void SetLastUsed(string campaignId)
        {
            _data.LastUsedCampaignId = campaignId;
        }

        public static string NowUtc()
        {
            // The round-trip "o" format in the invariant culture is what ParseUtc reads back.
            return DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
        }

        public static DateTime ParseUtc(string value)
        {
            // RoundtripKind keeps the UTC marker or offset from the string before conversion to
            // UTC; null, empty or unparsable text yields DateTime.MinValue.
            if (!string.IsNullOrEmpty(value) && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime parsed))
            {
                return parsed.ToUniversalTime();
            }

            return DateTime.MinValue;
        }
    }
}
