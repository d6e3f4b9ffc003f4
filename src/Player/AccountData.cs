using System;
using System.Collections.Generic;
using Campaigns;
using Enums;
using UnityEngine;
using Utils;

namespace Player
{
    /// <summary>
    /// The campaign loaded into the scene: read from and written to its folder's account file. The saved
    /// values live in an AccountDataSave; the members here read and change them.
    /// </summary>
    public class AccountData
    {
        /// <summary>A save of another major version is not loaded: its campaign is replaced.</summary>
        private const int MajorVersion = 1;

        private const string QuestCompletedPrefix = "quest_completed_";

        /// <summary>Raised at the end of every Load, once the data is in hand.</summary>
        public static event Action OnLoaded;

        /// <summary>Raised at the start of every Save of a loaded campaign, so owners write their state in.</summary>
        public static event Action OnBeforeSave;

        private AccountDataSave _data = new AccountDataSave();

        /// <summary>Realtime of the last load or save, from which play time with the campaign open is counted.</summary>
        private float _sessionMark;

        public bool IsLoaded { get; private set; }

        public int CurrentMajorVersion => MajorVersion;

        public string CampaignId => _data.CampaignId;

        public int SlotIndex => _data.SlotIndex;

        public string GuildName
        {
            get { return _data.GuildName; }
            set { _data.GuildName = value; }
        }

        public int GuildLevel
        {
            get { return _data.GuildLevel; }
            set { _data.GuildLevel = value; }
        }

        public bool TestMode => _data.TestMode;

        public void MarkTestMode()
        {
            _data.TestMode = true;
        }

        /// <summary>
        /// Reads the campaign's account file into this object. No file gives fresh data; a file of another
        /// major version, or one that cannot be read, is Deprecated and leaves nothing loaded.
        /// </summary>
        public AccountLoadResult Load(string campaignId, int slot)
        {
            IsLoaded = false;
            AccountLoadResult result;

            if (!FileManager.Exists(CampaignIndex.AccountFile(campaignId)))
            {
                string now = CampaignIndex.NowUtc();
                _data = new AccountDataSave
                {
                    CampaignId = campaignId,
                    SlotIndex = slot,
                    GuildName = "The Guild",
                    GuildLevel = 1,
                    CreatedUtc = now,
                    LastSessionUtc = now,
                    VersionMajor = MajorVersion,
                };
                result = AccountLoadResult.Created;
            }
            else if (!CampaignIndex.TryReadCampaign(campaignId, out AccountDataSave save) || save.VersionMajor != MajorVersion)
            {
                Debug.LogWarning($"ACCOUNT DATA : the save of {campaignId} cannot be used.");
                return AccountLoadResult.Deprecated;
            }
            else
            {
                _data = save;
                // The index decides the slot; the id is the folder's.
                _data.CampaignId = campaignId;
                _data.SlotIndex = slot;
                result = AccountLoadResult.Loaded;
            }

            IsLoaded = true;
            _sessionMark = Time.realtimeSinceStartup;
            OnLoaded?.Invoke();
            return result;
        }

        /// <summary>
        /// Writes the loaded campaign to its account file and refreshes its index entry. Does nothing when
        /// no campaign is loaded.
        /// </summary>
        public void Save()
        {
            if (!IsLoaded)
            {
                return;
            }

            OnBeforeSave?.Invoke();

            float now = Time.realtimeSinceStartup;
            // Time on the root menu is no play time.
            if (!CampaignSession.IsOnRootMenu)
            {
                _data.PlayTimeSeconds += Mathf.Max(0f, now - _sessionMark);
            }
            _sessionMark = now;
            _data.LastSessionUtc = CampaignIndex.NowUtc();

            if (!FileManager.WriteToFile(CampaignIndex.AccountFile(_data.CampaignId), JsonUtility.ToJson(_data, true)))
            {
                Debug.LogError($"ACCOUNT DATA : campaign {_data.CampaignId} could not be saved.");
                return;
            }

            // The index entry is what the root menu shows for the slot.
            CampaignIndex.Upsert(CampaignSummary.FromSave(_data, _data.CampaignId));
            CampaignIndex.Save();
        }

        /// <summary>Drops the loaded campaign without saving it.</summary>
        public void Unload()
        {
            IsLoaded = false;
            _data = new AccountDataSave();
        }

        /// <summary>The property's value; 0 when it was never set.</summary>
        public int GetProperty(string key) => GetEntry(_data.Properties, key);

        public void SetProperty(string key, int value) => SetEntry(_data.Properties, key, value);

        public void IncreaseProperty(string key, int amount)
        {
            SetProperty(key, GetProperty(key) + amount);
        }

        public int Xp => _data.Xp;

        public void AddTotalGamesPlayed(int amount) { _data.TotalGamesPlayed += amount; }
        public void AddTotalGamesLost(int amount) { _data.TotalGamesLost += amount; }
        public void AddTotalGamesRetreated(int amount) { _data.TotalGamesRetreated += amount; }
        public void AddTotalPlacedTileCount(int amount) { _data.TotalPlacedTiles += amount; }
        public void AddTotalGoldLooted(int amount) { _data.TotalGoldLooted += amount; }
        public void AddTotalExploredTileCount(int amount) { _data.TotalExploredTiles += amount; }
        public void AddXp(int amount) { _data.Xp += amount; }

        /// <summary>Adds a run's interactions to the totals per entity id.</summary>
        public void AddInteractedEntities(Dictionary<GameEntityId, int> interactedEntities)
        {
            foreach (KeyValuePair<GameEntityId, int> pair in interactedEntities)
            {
                string key = pair.Key.ToString();
                SetEntry(_data.InteractedEntities, key, GetEntry(_data.InteractedEntities, key) + pair.Value);
            }
        }

        /// <summary>Whether the campaign has the quest recorded as completed.</summary>
        public bool IsQuestCompleted(string questId)
        {
            return GetProperty(QuestCompletedPrefix + questId) > 0;
        }

        public void SetQuestCompleted(string questId)
        {
            SetProperty(QuestCompletedPrefix + questId, 1);
        }

        // ---------------------------------------------------------------- guild part

        public HeroId SelectedHeroId
        {
            get { return _data.SelectedHeroId; }
            set { _data.SelectedHeroId = value; }
        }

        public bool IsCardUnlocked(CardId cardId) => _data.UnlockedCards.Contains(cardId);

        public void UnlockCard(CardId cardId)
        {
            if (!_data.UnlockedCards.Contains(cardId))
            {
                _data.UnlockedCards.Add(cardId);
            }
        }

        public int GetCardLevel(CardId cardId) => GetEntry(_data.CardLevels, cardId.ToString());

        public void SetCardLevel(CardId cardId, int level) => SetEntry(_data.CardLevels, cardId.ToString(), level);

        public bool IsShelfUnlocked(LibraryShelfId shelfId) => _data.UnlockedShelves.Contains(shelfId);

        /// <returns>True when the shelf was not unlocked before.</returns>
        public bool UnlockShelf(LibraryShelfId shelfId)
        {
            if (_data.UnlockedShelves.Contains(shelfId))
            {
                return false;
            }
            _data.UnlockedShelves.Add(shelfId);
            return true;
        }

        public bool HasUnlockedRecipes => _data.UnlockedRecipes.Count > 0;

        public IReadOnlyList<RecipeId> UnlockedRecipeIds => _data.UnlockedRecipes;

        public void SetUnlockedRecipeIds(List<RecipeId> recipeIds)
        {
            _data.UnlockedRecipes = new List<RecipeId>(recipeIds);
        }

        public int GetVaultQuantity(ItemId itemId) => GetEntry(_data.Vault, itemId.ToString());

        public void SetVaultQuantity(ItemId itemId, int quantity) => SetEntry(_data.Vault, itemId.ToString(), quantity);

        /// <returns>A copy of the hero's saved deck, or null when none was saved.</returns>
        public List<CardId> GetHeroDeck(HeroId heroId)
        {
            HeroDeckSave deck = _data.HeroDecks.Find(saved => saved.HeroId == heroId);
            return deck != null ? new List<CardId>(deck.Cards) : null;
        }

        public void SetHeroDeck(HeroId heroId, List<CardId> cards)
        {
            _data.HeroDecks.RemoveAll(saved => saved.HeroId == heroId);
            _data.HeroDecks.Add(new HeroDeckSave { HeroId = heroId, Cards = new List<CardId>(cards) });
        }

        private static int GetEntry(List<PropertyEntry> entries, string key)
        {
            PropertyEntry entry = entries.Find(property => property.Key == key);
            return entry != null ? entry.Value : 0;
        }

        private static void SetEntry(List<PropertyEntry> entries, string key, int value)
        {
            PropertyEntry entry = entries.Find(property => property.Key == key);
            if (entry == null)
            {
                entries.Add(new PropertyEntry { Key = key, Value = value });
                return;
            }
            entry.Value = value;
        }
    }
}
