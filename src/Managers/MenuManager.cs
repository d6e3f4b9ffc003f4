/*
 * Drives the scene's menus. ShowRootTree shows the root page, rebuilds the campaign slot rows from
 * the campaign index, and sets up the link entries and the menu music. The hub page appears once
 * CampaignSession reports that a campaign opened. Every entry into a campaign, whether Continue,
 * New or a row's Load, Replace or New button, goes through EnterCampaign, which plays the cue and
 * runs the session call during a fade. On opening, an unnamed guild triggers a name prompt whose
 * answer is stored and saved, and row objects are created on demand from the template and reused
 * on later refreshes.
 */
using System;
using System.Collections.Generic;
using Campaigns;
using Player;
using Sound;
using TMPro;
using UI;
using UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace Managers
{
    /// <summary>
    /// The menus of the scene: the root tree (one row per campaign slot, Continue, New, Settings, the alpha entries, Exit) and
    /// the campaign hub shown once a campaign is open. Every way into a campaign plays the enter cue and
    /// goes through a screen fade.
    /// </summary>
    public class MenuManager : MonoBehaviour
    {
        /// <summary>
        /// Used for both duration arguments of ScreenFade.Play.
        /// </summary>
        private const float FadeSeconds = 0.2f;

        [SerializeField] private MenuController _menu;
        [SerializeField] private Page _rootPage;
        [SerializeField] private Page _hubPage;

        [Tooltip("Parent of the slot rows.")]
        [SerializeField] private Transform _slotList;

        [Tooltip("Template of a slot row: Illustration (Image), Name, Act, PlayTime (TMP_Text), Load, Replace, Delete, New (Button).")]
        [SerializeField] private GameObject _slotTemplate;

        [SerializeField] private Button _continueButton;
        [SerializeField] private Button _newButton;

        [Tooltip("The alpha entries, shown when the MainMenuConfig asks for them.")]
        [SerializeField] private Button _discordButton;
        [SerializeField] private Button _guildRollButton;

        [Tooltip("Shows the open campaign's guild name on the hub.")]
        [SerializeField] private TMP_Text _guildNameText;

        [Tooltip("Played while the root menu shows.")]
        [SerializeField] private MusicTrack _menuTrack;

        /// <summary>
        /// Row objects made so far, at index slot minus one; rows are never destroyed, only hidden.
        /// </summary>
        private readonly List<GameObject> _rows = new List<GameObject>();

        /// <summary>
        /// The number of slots in which a new campaign may be created; rows above it can still list
        /// existing campaigns.
        /// </summary>
        private static int SlotCount => CampaignBootstrap.Instance.SlotCount;

        private void OnEnable()
        {
            // Subscribed only while enabled, so a disabled menu does not react to campaigns
            // opening or to requests for the root menu.
            CampaignSession.OnCampaignOpened += OnCampaignOpened;
            CampaignSession.OnRootMenuShown += ShowRootTree;
        }

        private void OnDisable()
        {
            CampaignSession.OnCampaignOpened -= OnCampaignOpened;
            CampaignSession.OnRootMenuShown -= ShowRootTree;
        }

        /// <summary>Shows the root menu with the campaign slots as the index lists them, and plays the menu track.</summary>
        public void ShowRootTree()
        {
            _menu.Show(_rootPage);
            // Rows are rebuilt every time the root shows, so slot changes made elsewhere are
            // reflected.
            RefreshSlots();
            MainMenuConfig config = CampaignBootstrap.Instance.MainMenuConfig;
            SetLink(_discordButton, "ui_menu_discord", config.DiscordUrl, config.ShowAlphaEntries);
            SetLink(_guildRollButton, "ui_menu_guild_roll", config.GuildRollUrl, config.ShowAlphaEntries);
            MusicPlayer.Play(_menuTrack, this);
            Debug.Log($"MENU : root menu shown ({CampaignIndex.Entries.Count} campaign(s)).");
        }

        /// <summary>Opens the last used campaign.</summary>
        public void Continue()
        {
            string campaignId = CampaignIndex.LastUsed.CampaignId;
            // The id is read before the fade, and the session call itself runs later inside the
            // fade callback.
            EnterCampaign(() => CampaignSession.Open(campaignId));
        }

        /// <summary>Creates a campaign in the lowest free slot and opens it.</summary>
        public void NewCampaign()
        {
            EnterCampaign(() => CampaignSession.CreateInFreeSlot(SlotCount));
        }

        private void OnCampaignOpened()
        {
            _menu.Show(_hubPage);
            AccountData account = GlobalManager.GameContext.AccountData;
            _guildNameText.text = account.GuildName;

            // A new campaign (or one left unnamed) asks for its guild's name.
            if (CampaignSummary.IsUnnamed(account.GuildName))
            {
                // The dialog accepts only names that IsUnnamed rejects, and its confirm goes to
                // NameGuild.
                GlobalManager.TextInputDialogController.Open(new TextInputDialogRequest
                {
                    TitleKey = "ui_guild_name_title",
                    PlaceholderKey = "ui_guild_name_placeholder",
                    Accepts = name => !CampaignSummary.IsUnnamed(name),
                    OnConfirm = NameGuild,
                });
            }
        }

        private void NameGuild(string guildName)
        {
            AccountData account = GlobalManager.GameContext.AccountData;
            account.GuildName = guildName;

            // The testing mode saves the campaign itself once its content is granted.
            if (CampaignTestMode.IsTestModeName(guildName))
                CampaignTestMode.Apply(account);
            else
                account.Save();

            _guildNameText.text = guildName;
            Debug.Log($"MENU : guild of {account.CampaignId} named '{guildName}'.");
        }

        private void RefreshSlots()
        {
            int slotCount = SlotCount;
            int listed = CampaignIndex.ListedSlotCount(slotCount);

            // The loop runs up to the larger of the listed count and the rows already made, so
            // rows left over from an earlier, longer list get hidden.
            for (int slot = 1; slot <= Math.Max(listed, _rows.Count); slot++)
            {
                if (slot > listed)
                {
                    _rows[slot - 1].SetActive(false);
                    continue;
                }

                // Rows are created in slot order, so when slot 3 needs a row and only 2 exist,
                // exactly one is instantiated and it becomes index 2.
                if (_rows.Count < slot)
                {
                    GameObject created = Instantiate(_slotTemplate, _slotList);
                    created.name = "Slot" + slot;
                    _rows.Add(created);
                }

                _rows[slot - 1].SetActive(true);
                FillRow(_rows[slot - 1].transform, slot, CampaignIndex.FindBySlot(slot), slotCount);
            }

            // Continue is hidden when no campaign was last used, and New is disabled when
            // LowestFreeSlot finds no slot above 0.
            _continueButton.gameObject.SetActive(CampaignIndex.LastUsed != null);
            _newButton.interactable = CampaignIndex.LowestFreeSlot(slotCount) > 0;
        }

        private void FillRow(Transform row, int slot, CampaignIndexEntry entry, int slotCount)
        {
            bool filled = entry != null;

            // An empty slot shows the localized empty-slot label, and its act, play time and
            // picture are hidden.
            Child<TMP_Text>(row, "Name").text = filled ? entry.GuildName : Localize("ui_campaign_empty_slot");

            TMP_Text act = Child<TMP_Text>(row, "Act");
            act.gameObject.SetActive(filled);
            TMP_Text playTime = Child<TMP_Text>(row, "PlayTime");
            playTime.gameObject.SetActive(filled);

            Image illustration = Child<Image>(row, "Illustration");
            illustration.sprite = filled ? CampaignBootstrap.Instance.CampaignConfig.ActIllustration(entry.Act) : null;
            // The picture is also hidden for a filled slot whose act has no illustration.
            illustration.gameObject.SetActive(illustration.sprite != null);

            // The id is captured once here, so every button listener of this row acts on this
            // slot's campaign.
            string campaignId = filled ? entry.CampaignId : null;
            SetButton(row, "Load", filled, () => EnterCampaign(() => CampaignSession.Open(campaignId)));
            SetButton(row, "Replace", filled, () => Confirm("ui_campaign_replace_question", "ui_campaign_replace",
                () => EnterCampaign(() => CampaignSession.ReplaceAndOpen(campaignId))));
            // Deleting refreshes the rows at once, since no campaign opens to change the page.
            SetButton(row, "Delete", filled, () => Confirm("ui_campaign_delete_question", "ui_campaign_delete", () =>
            {
                CampaignSession.Delete(campaignId);
                RefreshSlots();
            }));
            // A slot above the configured count can hold a campaign but never a new one.
            SetButton(row, "New", !filled, () => EnterCampaign(() => CampaignSession.CreateAndOpen(slot))).interactable = slot <= slotCount;

            if (filled)
            {
                act.text = Localize("ui_campaign_act", "act", entry.Act);
                // Hours are not wrapped at 24: 90061 seconds shows as 25:01:01.
                TimeSpan time = TimeSpan.FromSeconds(entry.PlayTimeSeconds);
                playTime.text = Localize("ui_campaign_play_time", "time", $"{(int)time.TotalHours}:{time.Minutes:00}:{time.Seconds:00}");
            }
        }

        /// <summary>Plays the enter cue and runs the opening step behind a fade to black.</summary>
        private void EnterCampaign(Func<bool> open)
        {
            SoundPlayer.Play(CampaignBootstrap.Instance.CampaignConfig.EnterCampaignCue, this);

            // The session call runs as the fade's step, with FadeSeconds for both of its
            // durations.
            ScreenFade.Play(() =>
            {
                open();
                return true;
            }, true, FadeSeconds, FadeSeconds);
        }

        private static void Confirm(string questionKey, string confirmKey, Action onConfirm)
        {
            GlobalManager.ConfirmationDialogController.Open(questionKey, onConfirm, confirmKey);
        }

        private static Button SetButton(Transform row, string name, bool shown, UnityEngine.Events.UnityAction onClick)
        {
            Button button = Child<Button>(row, name);
            button.gameObject.SetActive(shown);
            // Listeners are cleared before one is added, because rows are reused on every refresh
            // and would otherwise pile up handlers from earlier refreshes.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(onClick);
            return button;
        }

        /// <summary>An entry opening the address; off when the address is no openable link.</summary>
        private static void SetLink(Button button, string labelKey, string address, bool shown)
        {
            button.gameObject.SetActive(shown);
            button.GetComponentInChildren<TMP_Text>(true).text = Localize(labelKey);
            // The entry can be shown yet not clickable when the address is not an openable link;
            // the address is trimmed before it is opened.
            button.interactable = MainMenuConfig.IsOpenableLink(address);
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => Application.OpenURL(address.Trim()));
        }

        private static T Child<T>(Transform row, string name) where T : Component
        {
            // Throws if the row lacks a child of that name or the child lacks the component, so
            // the template must have every child named in its tooltip.
            return row.Find(name).GetComponent<T>();
        }

        private static string Localize(string key, string argumentName = null, object argumentValue = null)
        {
            LocalizationManager localization = GlobalManager.LocalizationManager;
            // With an argument, the key is localized with that one named value, such as "act" set
            // to the act number.
            return argumentName == null ? localization.GetLocalizedStringOrDefault(key) : localization.GetLocalizedStringOrDefault(key, argumentName, argumentValue, 0);
        }
    }
}
