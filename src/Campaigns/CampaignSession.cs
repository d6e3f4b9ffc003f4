using System;
using Managers;
using Player;
using Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Campaigns
{
    /// <summary>
    /// The campaign session of the scene: which campaign the account data is currently
    /// opened into, and whether the root menu is shown. Opening another campaign than the
    /// one the scene already held goes through a scene reload, and the campaign to open
    /// is carried across it.
    /// </summary>
    public static class CampaignSession
    {
        /// <summary>
        /// Null or empty means no campaign is open. Only OpenInPlace sets it; Delete,
        /// ResetForNewScene and a deprecated load clear it.
        /// </summary>
        public static string CurrentCampaignId { get; private set; }

        /// <summary>True while a campaign is in hand.</summary>
        public static bool IsOpen => !string.IsNullOrEmpty(CurrentCampaignId);

        /// <summary>The save folder of <see cref="CurrentCampaignId"/>.</summary>
        public static string CurrentFolder => IsOpen ? CampaignIndex.CampaignFolder(CurrentCampaignId) : null;

        /// <summary>Fired when a campaign is opened or returned to.</summary>
        public static event Action OnCampaignOpened;

        /// <summary>Fired when the root menu comes up.</summary>
        public static event Action OnRootMenuShown;

        /// <summary>Puts the session back to the campaign-less state for a new scene.</summary>
        internal static void ResetForNewScene()
        {
            // pendingOpenId is left as it is, so the campaign queued by Reload is still there for
            // TakePendingOpen in the new scene.
            CurrentCampaignId = null;
            IsOnRootMenu = true;
            reloading = false;
            sceneHeldCampaign = false;
        }

        /// <summary>
        /// Starts true and turns false only when a campaign is opened or returned to.
        /// </summary>
        public static bool IsOnRootMenu { get; private set; } = true;

        /// <summary>
        /// True when the campaign can be opened without a scene reload: it is the campaign
        /// on hand, or no campaign is open and the scene has not held one yet.
        /// </summary>
        public static bool OpensInPlace(string campaignId)
        {
            // If the open campaign is deleted without a reload, nothing is open but
            // sceneHeldCampaign stays true, so every campaign opened after that needs a reload.
            return IsOpen ? campaignId == CurrentCampaignId : !sceneHeldCampaign;
        }

        /// <summary>The campaign a reloaded scene is to open.</summary>
        internal static string PendingOpenId => pendingOpenId;

        /// <summary>
        /// Hands the id out once. A second call returns null, so the reloaded scene opens the
        /// campaign only once.
        /// </summary>
        internal static string TakePendingOpen()
        {
            string id = pendingOpenId;
            pendingOpenId = null;
            return id;
        }

        /// <summary>
        /// Null when no GlobalManager exists, which is why callers test it or use ?. on it.
        /// </summary>
        static AccountData Account => GlobalManager.Instance != null
            ? GlobalManager.GameContext.AccountData
            : null;

        /// <summary>
        /// Opens the campaign: back to the current one, in place, or as a scene reload that
        /// lands on it.
        /// </summary>
        public static bool Open(string campaignId)
        {
            // An invalid id is rejected before any session state changes.
            if (!CampaignIds.IsValid(campaignId))
            {
                Debug.LogError($"CAMPAIGN : cannot open campaign '{campaignId}'.");
                return false;
            }

            if (IsOpen)
            {
                if (campaignId == CurrentCampaignId)
                    return ReturnToCurrent();

                ReloadAndOpen(campaignId);
                return true;
            }

            // Reached when the open campaign was cleared in this scene, as by ReplaceAndOpen or a
            // deprecated load, so the next campaign comes in through a fresh scene.
            if (sceneHeldCampaign)
            {
                ReloadAndOpen(campaignId);
                return true;
            }

            return OpenInPlace(campaignId);
        }

        /// <summary>Back to the campaign on hand, no reload.</summary>
        static bool ReturnToCurrent()
        {
            CampaignIndex.SetLastUsed(CurrentCampaignId);
            Account?.Save();
            IsOnRootMenu = false;

            Debug.Log($"CAMPAIGN : back to {CurrentCampaignId}.");
            OnCampaignOpened?.Invoke();
            return true;
        }

        /// <summary>
        /// Loads a campaign in place. A save of another major version, or one the load
        /// reports as deprecated, is replaced by a new campaign in the same slot.
        /// </summary>
        static bool OpenInPlace(string campaignId)
        {
            AccountData accountData = Account;
            if (accountData == null)
            {
                Debug.LogError($"CAMPAIGN : cannot open campaign '{campaignId}' - no account data in the scene.");
                return false;
            }

            CampaignIndexEntry entry = CampaignIndex.Find(campaignId);
            // A campaign missing from the index takes the lowest free slot, with no upper bound on
            // the slot number.
            int slot = entry != null ? entry.Slot : CampaignIndex.LowestFreeSlot(int.MaxValue);

            bool migratedFromLegacy = false;
            if (CampaignIndex.TryReadCampaign(campaignId, out AccountDataSave existing))
            {
                // A save of another major version is replaced without being loaded.
                if (existing.VersionMajor != accountData.CurrentMajorVersion)
                    return ReplaceDeprecated(campaignId, slot);

                migratedFromLegacy = existing.MigratedFromLegacy;
            }

            CurrentCampaignId = campaignId;
            // Set before Load. If the load reports Deprecated, the Open inside CreateAndOpen then
            // sees a scene that held a campaign, and reloads.
            sceneHeldCampaign = true;
            Telemetry.TelemetryManager.ActivateCampaign(campaignId, migratedFromLegacy);

            AccountLoadResult result = accountData.Load(campaignId, slot);
            if (result == AccountLoadResult.Deprecated)
            {
                // Cleared so that Delete in ReplaceDeprecated does not count this campaign as
                // current, which would unload it and reload onto the root menu.
                CurrentCampaignId = null;
                return ReplaceDeprecated(campaignId, slot);
            }

            Telemetry.TelemetryManager.NotifyCampaignLoaded();
            CampaignIndex.SetLastUsed(campaignId);
            accountData.Save();

            IsOnRootMenu = false;
            Debug.Log($"CAMPAIGN : opened {campaignId} (slot {accountData.SlotIndex}, {result}).");
            OnCampaignOpened?.Invoke();
            return true;
        }

        /// <summary>A new campaign overwrites whatever save was there.</summary>
        static bool ReplaceDeprecated(string campaignId, int slot)
        {
            Debug.Log($"CAMPAIGN : {campaignId} has an incompatible save and is replaced by a new campaign in slot {slot}.");
            // The campaign is never current here, so this Delete does not reload the scene. A save
            // that cannot be deleted keeps its slot.
            if (!Delete(campaignId))
                return false;

            return CreateAndOpen(slot);
        }

        /// <summary>Creates a fresh campaign in the given slot and opens it.</summary>
        public static bool CreateAndOpen(int slot)
        {
            // Slots count from 1. CreateInFreeSlot treats a result of 0 or less as no free slot.
            if (slot < 1)
                return false;

            string campaignId = CampaignIds.NewId();
            string now = CampaignIndex.NowUtc();
            CampaignIndex.Upsert(new CampaignIndexEntry
            {
                CampaignId = campaignId,
                Slot = slot,
                GuildName = "The Guild",
                PrestigeLevel = 1,
                LastSessionUtc = now,
                CreatedUtc = now,
            });
            CampaignIndex.SetLastUsed(campaignId);
            // The new entry is saved to the index before Open, so it stays even when the open
            // fails.
            CampaignIndex.Save();

            Debug.Log($"CAMPAIGN : created {campaignId} in slot {slot}.");
            // May return true having only started a scene reload, with the campaign opening in the
            // new scene.
            return Open(campaignId);
        }

        /// <summary>Creates a campaign in the lowest free slot, or does nothing when none is free.</summary>
        public static bool CreateInFreeSlot(int slotCount)
        {
            int slot = CampaignIndex.LowestFreeSlot(slotCount);
            return slot > 0 && CreateAndOpen(slot);
        }

        /// <summary>Deletes the campaign's save and opens a new campaign in its slot.</summary>
        public static bool ReplaceAndOpen(string campaignId)
        {
            CampaignIndexEntry entry = CampaignIndex.Find(campaignId);
            if (entry == null)
                return false;

            int slot = entry.Slot;
            // No reload here, because it would set reloading and the reload that CreateAndOpen
            // then asks for would be ignored.
            if (!Delete(campaignId, reloadIfCurrent: false))
                return false;

            return CreateAndOpen(slot);
        }

        public static bool Delete(string campaignId)
        {
            return Delete(campaignId, reloadIfCurrent: true);
        }

        /// <summary>
        /// Removes a campaign's save. When it is the campaign on hand, its account data is
        /// unloaded and, if asked for, the scene is reloaded onto the root menu.
        /// </summary>
        static bool Delete(string campaignId, bool reloadIfCurrent)
        {
            if (string.IsNullOrEmpty(campaignId))
                return false;

            bool wasCurrent = campaignId == CurrentCampaignId;
            if (wasCurrent)
            {
                // The account data is unloaded and the session closed before the folder is
                // deleted. If that delete fails, the method returns false with the campaign
                // already closed.
                Account?.Unload();
                CurrentCampaignId = null;
            }

            Telemetry.TelemetryManager.RecordCampaignDeleted(campaignId);
            if (!FileManager.DeleteFolder(CampaignIndex.CampaignFolder(campaignId)))
                return false;

            CampaignIndex.Remove(campaignId);
            CampaignIndex.Save();

            Debug.Log($"CAMPAIGN : deleted {campaignId}.");

            // No pending id, so the reloaded scene lands on the root menu.
            if (wasCurrent && reloadIfCurrent)
                Reload(null);

            return true;
        }

        /// <summary>Shows the root menu over the campaign on hand, saving it first.</summary>
        public static void ShowRootMenu()
        {
            AccountData accountData = Account;
            if (accountData != null && accountData.IsLoaded)
                accountData.Save();

            Telemetry.TelemetryManager.FlushCurrentCampaign();
            PlayerProfile.Instance?.SaveIfDirty();

            // CurrentCampaignId is kept, so opening the same campaign from the menu returns to it
            // without a reload.
            IsOnRootMenu = true;
            Debug.Log($"CAMPAIGN : root menu shown, {CurrentCampaignId ?? "no campaign"} loaded behind it.");
            OnRootMenuShown?.Invoke();
        }

        /// <summary>Saves, then reloads the scene with the campaign to open.</summary>
        static void ReloadAndOpen(string campaignId)
        {
            AccountData accountData = Account;
            if (accountData != null && accountData.IsLoaded)
                accountData.Save();

            Telemetry.TelemetryManager.FlushCurrentCampaign();
            Reload(campaignId);
        }

        /// <summary>Loads the active scene again, carrying the campaign to open.</summary>
        static void Reload(string campaignToOpen)
        {
            // Only ResetForNewScene clears this flag. Until then every further reload request is
            // dropped, along with its campaign id.
            if (reloading)
                return;

            reloading = true;
            pendingOpenId = campaignToOpen;

            PlayerProfile.Instance?.SaveIfDirty();

            Scene scene = SceneManager.GetActiveScene();
            Debug.Log($"CAMPAIGN : reloading {scene.name}{(campaignToOpen != null ? $" to open {campaignToOpen}" : " onto the root menu")}.");

            // A scene outside the build list has build index -1, so it is loaded by path instead
            // of by name.
            SceneManager.LoadScene(scene.buildIndex >= 0 ? scene.name : scene.path);
        }

        /// <summary>One reload at a time.</summary>
        static bool reloading;

        /// <summary>The campaign to open, carried across the scene reload.</summary>
        static string pendingOpenId;

        /// <summary>Whether the scene has already held a campaign.</summary>
        static bool sceneHeldCampaign;
    }
}
