/*
 * Runs before other scripts at boot. It registers one instance, resets session state, hands the
 * config to CampaignSummary, runs the legacy save migration, and loads the player profile and then
 * the campaign index. When localization arrives, it opens a pending campaign the index still
 * lists, or else tries auto-continue, or else shows the root menu. Quitting and pausing flush the
 * profile if it changed.
 */
using UnityEngine;
using Events;
using Managers;
using Player;
using Helpers;

namespace Campaigns
{
    /// <summary>
    /// Prepares the campaign saves at boot - migration, profile and index -
    /// then, once localization is loaded, opens the pending campaign or shows
    /// the menu.
    /// </summary>
    [DefaultExecutionOrder(-1000)]
    public class CampaignBootstrap : MonoBehaviour
    {
        public static CampaignBootstrap Instance { get; private set; }

        public CampaignConfig CampaignConfig { get { return _campaignConfig; } }

        public MainMenuConfig MainMenuConfig { get { return _mainMenuConfig; } }

        /// <summary>
        /// Falls back to CampaignConfig.DefaultSlotCount (5) when no config is assigned, so callers
        /// need no null check.
        /// </summary>
        public int SlotCount
        {
            get
            {
                return _campaignConfig != null ? _campaignConfig.SlotCount : CampaignConfig.DefaultSlotCount;
            }
        }

        [SerializeField]
        private CampaignConfig _campaignConfig;

        [SerializeField]
        private MainMenuConfig _mainMenuConfig;

        void Awake()
        {
            // A second copy logs an error and returns before assigning Instance or touching any
            // save, which leaves the first one in charge.
            if (Instance != null && Instance != this)
            {
                Debug.LogError("CAMPAIGN : more than one CampaignBootstrap - this one is ignored.", this);
                return;
            }

            Instance = this;

            if (_campaignConfig == null)
            {
                Debug.LogWarning("CAMPAIGN : CampaignBootstrap has no CampaignConfig - defaults are used.", this);
            }

            CampaignSession.ResetForNewScene();
            // Set before migration and index loading, because both build entries through
            // CampaignSummary.FromSave; without a config every such entry would report act 1.
            CampaignSummary.Config = _campaignConfig;

            // Migration writes the profile and the index to disk, so it must run before they are
            // read back here.
            CampaignMigration.RunIfNeeded();
            PlayerProfile.LoadCurrent();
            // The pending id is passed so that a campaign which has not written its account file
            // yet is not dropped as an orphan.
            CampaignIndex.Load(CampaignSession.PendingOpenId);

            GameEventDispatcher.OnLocalizationLoaded += OnLocalizationLoaded;
        }

        void OnDestroy()
        {
            GameEventDispatcher.OnLocalizationLoaded -= OnLocalizationLoaded;

            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void OnLocalizationLoaded(LocalizationLoadedEvent eventData)
        {
            string pending = CampaignSession.TakePendingOpen();

            // Falls through to the next option when there is no pending id, when the index no
            // longer lists it, or when opening it fails.
            if (pending != null && CampaignIndex.Find(pending) != null && CampaignSession.Open(pending))
            {
                return;
            }

            if (TryEditorAutoContinue())
            {
                return;
            }

            if (GlobalManager.Instance != null && GlobalManager.MenuManager != null)
            {
                GlobalManager.MenuManager.ShowRootTree();
            }
        }

        void OnApplicationQuit()
        {
            if (SystemConsoleState.SuppressShutdownWrites)
            {
                return;
            }

            PlayerProfile.Instance?.SaveIfDirty();
        }

        void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                PlayerProfile.Instance?.SaveIfDirty();
            }
        }

        private bool TryEditorAutoContinue()
        {
            if (_campaignConfig == null)
            {
                return false;
            }

            if (!_campaignConfig.EditorAutoContinue)
            {
                return false;
            }

            if (CampaignSession.IsOpen)
            {
                return false;
            }

            CampaignIndexEntry entry = CampaignIndex.LastUsed;

            return entry != null && CampaignSession.Open(entry.CampaignId);
        }
    }
}
