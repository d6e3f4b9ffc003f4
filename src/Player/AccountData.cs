using System;
using Campaigns;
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

        /// <summary>Realtime of the last load or save, from which play time is counted.</summary>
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
                _data.Properties = _data.Properties ?? new System.Collections.Generic.List<PropertyEntry>();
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
            _data.PlayTimeSeconds += Mathf.Max(0f, now - _sessionMark);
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
        public int GetProperty(string key)
        {
            PropertyEntry entry = _data.Properties.Find(property => property.Key == key);
            return entry != null ? entry.Value : 0;
        }

        public void SetProperty(string key, int value)
        {
            PropertyEntry entry = _data.Properties.Find(property => property.Key == key);
            if (entry == null)
            {
                _data.Properties.Add(new PropertyEntry { Key = key, Value = value });
                return;
            }

            entry.Value = value;
        }

        public void IncreaseProperty(string key, int amount)
        {
            SetProperty(key, GetProperty(key) + amount);
        }

        public int Xp => _data.Xp;
        public int TotalGamesPlayed => _data.TotalGamesPlayed;
        public int TotalGamesLost => _data.TotalGamesLost;
        public int TotalGamesRetreated => _data.TotalGamesRetreated;
        public int TotalPlacedTiles => _data.TotalPlacedTiles;
        public int TotalGoldLooted => _data.TotalGoldLooted;
        public int TotalExploredTiles => _data.TotalExploredTiles;

        public void AddTotalGamesPlayed(int amount) { _data.TotalGamesPlayed += amount; }
        public void AddTotalGamesLost(int amount) { _data.TotalGamesLost += amount; }
        public void AddTotalGamesRetreated(int amount) { _data.TotalGamesRetreated += amount; }
        public void AddTotalPlacedTileCount(int amount) { _data.TotalPlacedTiles += amount; }
        public void AddTotalGoldLooted(int amount) { _data.TotalGoldLooted += amount; }
        public void AddTotalExploredTileCount(int amount) { _data.TotalExploredTiles += amount; }
        public void AddXp(int amount) { _data.Xp += amount; }

        /// <summary>Adds a run's interactions to the totals per entity id.</summary>
        public void AddInteractedEntities(System.Collections.Generic.Dictionary<Enums.GameEntityId, int> interactedEntities)
        {
            _data.InteractedEntities = _data.InteractedEntities ?? new System.Collections.Generic.List<PropertyEntry>();
            foreach (System.Collections.Generic.KeyValuePair<Enums.GameEntityId, int> pair in interactedEntities)
            {
                string key = pair.Key.ToString();
                PropertyEntry entry = _data.InteractedEntities.Find(property => property.Key == key);
                if (entry == null)
                {
                    _data.InteractedEntities.Add(new PropertyEntry { Key = key, Value = pair.Value });
                }
                else
                {
                    entry.Value += pair.Value;
                }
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

        public Enums.HeroId SelectedHeroId
        {
            get { return _data.SelectedHeroId; }
            set { _data.SelectedHeroId = value; }
        }

        public bool IsCardUnlocked(Enums.CardId cardId) => _data.UnlockedCards.Contains(cardId);

        public void UnlockCard(Enums.CardId cardId)
        {
            if (!_data.UnlockedCards.Contains(cardId))
            {
                _data.UnlockedCards.Add(cardId);
            }
        }

        public int GetCardLevel(Enums.CardId cardId) => GetEntry(_data.CardLevels, cardId.ToString());

        public void SetCardLevel(Enums.CardId cardId, int level) => SetEntry(_data.CardLevels, cardId.ToString(), level);

        public bool IsShelfUnlocked(Enums.LibraryShelfId shelfId) => _data.UnlockedShelves.Contains(shelfId);

        /// <returns>True when the shelf was not unlocked before.</returns>
        public bool UnlockShelf(Enums.LibraryShelfId shelfId)
        {
            if (_data.UnlockedShelves.Contains(shelfId))
            {
                return false;
            }
            _data.UnlockedShelves.Add(shelfId);
            return true;
        }

        public bool HasUnlockedRecipes => _data.UnlockedRecipes != null && _data.UnlockedRecipes.Count > 0;

        public System.Collections.Generic.IReadOnlyList<Enums.RecipeId> UnlockedRecipeIds => _data.UnlockedRecipes;

        public void SetUnlockedRecipeIds(System.Collections.Generic.List<Enums.RecipeId> recipeIds)
        {
            _data.UnlockedRecipes = new System.Collections.Generic.List<Enums.RecipeId>(recipeIds);
        }

        public int GetVaultQuantity(Enums.ItemId itemId) => GetEntry(_data.Vault, itemId.ToString());

        public void SetVaultQuantity(Enums.ItemId itemId, int quantity) => SetEntry(_data.Vault, itemId.ToString(), quantity);

        /// <returns>A copy of the hero's saved deck, or null when none was saved.</returns>
        public System.Collections.Generic.List<Enums.CardId> GetHeroDeck(Enums.HeroId heroId)
        {
            HeroDeckSave deck = _data.HeroDecks.Find(saved => saved.HeroId == heroId);
            return deck != null ? new System.Collections.Generic.List<Enums.CardId>(deck.Cards) : null;
        }

        public void SetHeroDeck(Enums.HeroId heroId, System.Collections.Generic.List<Enums.CardId> cards)
        {
            _data.HeroDecks.RemoveAll(saved => saved.HeroId == heroId);
            _data.HeroDecks.Add(new HeroDeckSave { HeroId = heroId, Cards = new System.Collections.Generic.List<Enums.CardId>(cards) });
        }

        private static int GetEntry(System.Collections.Generic.List<PropertyEntry> entries, string key)
        {
            PropertyEntry entry = entries.Find(property => property.Key == key);
            return entry != null ? entry.Value : 0;
        }

        private static void SetEntry(System.Collections.Generic.List<PropertyEntry> entries, string key, int value)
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
