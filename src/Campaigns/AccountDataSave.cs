using System.Collections.Generic;
using Enums;
using Player;

namespace Campaigns
{
    /// <summary>
    /// The saved form of a campaign: <c>campaigns/&lt;id&gt;/accountData.json</c>. JsonUtility maps the
    /// fields by name, so a field keeps its name once saved.
    /// </summary>
    [System.Serializable]
    public class AccountDataSave
    {
        public string CampaignId;

        public int SlotIndex;

        public string GuildName;

        public int GuildLevel = 1;

        public List<HeroId> HeroesPlayed = new List<HeroId>();

        public double PlayTimeSeconds;

        public string LastSessionUtc;

        public string CreatedUtc;

        public List<PropertyEntry> Properties = new List<PropertyEntry>();

        public int VersionMajor;

        public bool MigratedFromLegacy;

        public HeroId SelectedHeroId;

        public int TotalGamesPlayed;

        public int TotalGamesLost;

        public int TotalGamesRetreated;

        public int TotalPlacedTiles;

        public int TotalGoldLooted;

        public int TotalExploredTiles;

        /// <summary>The guild's banked experience.</summary>
        public int Xp;

        /// <summary>Interactions with dungeon entities over all runs, keyed by entity id name.</summary>
        public List<PropertyEntry> InteractedEntities = new List<PropertyEntry>();

        /// <summary>Testing mode was applied and its vault kit granted.</summary>
        public bool TestMode;

        /// <summary>Cards owned through the library (cards available from the start are not listed).</summary>
        public List<CardId> UnlockedCards = new List<CardId>();

        /// <summary>Upgrade level per card, keyed by card id name; absent means level 0.</summary>
        public List<PropertyEntry> CardLevels = new List<PropertyEntry>();

        /// <summary>Library shelves unlocked for good (shelves whose conditions hold are open anyway).</summary>
        public List<LibraryShelfId> UnlockedShelves = new List<LibraryShelfId>();

        /// <summary>Known alchemy recipes, in the panel's order.</summary>
        public List<RecipeId> UnlockedRecipes = new List<RecipeId>();

        /// <summary>The guild vault: quantity per item, keyed by item id name.</summary>
        public List<PropertyEntry> Vault = new List<PropertyEntry>();

        /// <summary>Each hero's deck as last built on the Heroes page.</summary>
        public List<HeroDeckSave> HeroDecks = new List<HeroDeckSave>();
    }
}
