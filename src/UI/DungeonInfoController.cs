/*
 * Fills a dungeon info panel from a GameSetupData handed in through SetupByGameData: localized
 * name and description, a floor or depth widget chosen by game mode, and the tier badges. Until
 * that data arrives, Start, OnEnable and the language handler do nothing. A language change
 * redraws everything, while re-enabling redraws only the tier part, which reads the current guild
 * level.
 */
using System;
using Cards.Upgrades;
using Enums;
using Events;
using Game;
using Game.Experience;
using Managers;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class DungeonInfoController : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text _dungeonName;

        [SerializeField]
        private TMP_Text _dungeonDescription;

        [SerializeField]
        protected Image _illustrationImage;

        [SerializeField]
        protected GameObject _floorWidget;

        [SerializeField]
        protected GameObject _deepWidget;

        // TIER WIDGET — optional badge showing the tier in roman numerals when
        // _gameSetupData.Tier is above 0. Either reference may be left null.
        [Header("Dungeon tier (optional)")]
        [SerializeField] private GameObject _tierWidget;
        [SerializeField] private TMP_Text _tierText;

        // TIER-TRANSFER widget — the experience penalty for a tier below the guild's Prestige.
        // Either may be null.
        [Tooltip("Localization key of the tier box, with {delta} (the guild's Prestige minus the tier, never below 0) and {percent} where they go. Not a smart string.")]
        [SerializeField]
        private string _tierTransferLabel = "ui_dungeon_tier_malus";
        [SerializeField] private GameObject _tierTransferWidget;
        [SerializeField] private TMP_Text _tierTransferText;
        
        private GameSetupData _gameSetupData;
        
        public GameSetupData GameSetupData => _gameSetupData;

        private void Start()
        {
            if (_gameSetupData != null)
            {
                UpdateInfo();
            }
        }

        private void OnEnable()
        {
            // Subscribed only while enabled, so a disabled panel ignores language changes.
            GameEventDispatcher.OnLanguageChanged += OnLanguageChanged;
            if (_gameSetupData != null)
                UpdateTier();
        }

        private void OnDisable()
        {
            GameEventDispatcher.OnLanguageChanged -= OnLanguageChanged;
        }

        private void OnLanguageChanged(LanguageChangedEvent eventData)
        {
            if (_gameSetupData != null)
            {
                UpdateInfo();
            }
        }

        private void UpdateInfo()
        {
            _dungeonName.text = GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(_gameSetupData.DungeonNameLabel);
            _dungeonDescription.text = GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(_gameSetupData.DungeonDescriptionLabel);

            // A game mode other than FLOORS or INFINITE hides both widgets.
            _floorWidget.SetActive(_gameSetupData.DungeonSource.GameMode == GameModeEnum.FLOORS);
            _deepWidget.SetActive(_gameSetupData.DungeonSource.GameMode == GameModeEnum.INFINITE);
            UpdateTier();
        }

        private void UpdateTier()
        {
            int tier = _gameSetupData.Tier;
            bool showTier = tier > 0;
            string roman = CardUpgradeMark.ToRoman(tier);

            if (_tierWidget != null)
                _tierWidget.SetActive(showTier);
            // The text is only written while the badge is shown, so a hidden badge keeps its last
            // text.
            if (_tierText != null && showTier)
                _tierText.text = roman;

            AccountData account = GlobalManager.GameContext != null
                ? GlobalManager.GameContext.AccountData
                : null;
            // Without account data the guild level counts as 1, which hides the transfer box for
            // every tier, since delta is then 0 or less.
            int guildLevel = account != null ? account.GuildLevel : 1;
            int delta = guildLevel - tier;
            // Example: guild level 5 and tier 3 give delta 2, so the box shows; tier 5 or higher
            // gives delta 0 or below and hides it, as does tier 0 at any level.
            bool showTransfer = showTier && delta > 0;

            if (_tierTransferWidget != null)
                _tierTransferWidget.SetActive(showTransfer);
            // A hidden box returns before the percent lookup, leaving its text as last written.
            if (_tierTransferText == null || !showTransfer)
                return;
            ExperienceManager experienceManager = GlobalManager.ExperienceManager;
            // Passes a null table when no ExperienceManager exists; the returned percent is used
            // as is, without clamping here.
            int percent = ExperienceTransfer.ResolvePercent(
                experienceManager != null ? experienceManager.ExperienceTransferTable : null,
                guildLevel,
                tier);
            _tierTransferText.text = Localize(_tierTransferLabel)
                .Replace("{delta}", delta.ToString())
                .Replace("{percent}", percent.ToString());
        }

        private static string Localize(string key)
        {
            LocalizationManager localization = GlobalManager.LocalizationManager;
            // Without a localization manager the raw key is shown instead.
            return localization != null ? localization.GetLocalizedStringOrDefault(key) : key;
        }

        public void SetupByGameData(GameSetupData gameSetupData)
        {
            // Stores the data before drawing, so later language changes and re-enables can redraw
            // from it.
            _gameSetupData = gameSetupData;
            UpdateInfo();
        }
    }
}
