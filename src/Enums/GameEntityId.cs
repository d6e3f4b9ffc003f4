namespace Enums
{
    /// <summary>
    /// Identifies every game entity. Explicit values group the members into the blocks that
    /// GameEntityIdRange bounds, so a member's family can be read from which range its number falls
    /// in, e.g. CHEST_LARGE at 4002 lies between CHEST_FIRST_ID 4000 and CHEST_LAST_ID 4999. New
    /// members need an unused number inside the matching block.
    /// </summary>
    public enum GameEntityId
    {
        NONE = 0,
        /// <summary>
        /// EXIT_DOOR, EXIT_STAIRS_UP and EXAMPLE_ITEM lie below 1000, outside every range in
        /// GameEntityIdRange.
        /// </summary>
        EXIT_DOOR = 1,
        EXIT_STAIRS_UP = 2,
        
        EXAMPLE_ITEM = 100,

        // Keys
        IRON_KEY = 1000,
        SILVER_KEY = 1001,
        GOLDEN_KEY = 1002,
        DUNGEON_KEY = 1003,

        // Coins
        GOLD_COIN = 1100,
        UNREGISTERED_COIN = 1101,

        // Doors
        DOOR_ONE_TILE = 2000,
        DOOR_GOLD_TILE = 2001,

        // Weapons
        SWORD_RUSTY = 3000,

        // Chests
        CHEST_SMALL = 4000,
        CHEST_MEDIUM = 4001,
        CHEST_LARGE = 4002,
        CHEST_TREASURE = 4003,
        LOOT_BAG_SMALL = 4010,
        BOOKCASE_BASIC = 4030,

        // Fountains
        FOUNTAIN_OF_LIFE = 5000,
        FOUNTAIN_OF_SPIRIT = 5001,

        // Materials
        // dungeon
        RED_CRYSTALS = 10000,
        RED_CRYSTAL_DUST = 10001,
        GEMS = 10002,
        // goblin stuff
        ANIMAGIC_CORE = 10003,
        GEM_POWDER = 10004,
        AZURE_CRYSTALS = 10005,
        AZURE_CRYSTAL_DUST = 10006,
        COLOSSUS_CORE = 10007,
        TOME_PAGES = 10008,

        // Quest Items
        WAYGATE_STONE = 20000,
        IRON_PASSE_PARTOUT = 20001,
        SILVER_PASSE_PARTOUT = 20002,
        GOLDEN_PASSE_PARTOUT = 20003,

        /// <summary>
        /// PRESTIGE_XP, at 20100, falls inside the quest item range of 20000 to 29999.
        /// </summary>
        PRESTIGE_XP = 20100,

        CREATURE_MONSTER_TEST = 100000,
        CREATURE_MONSTER_GOBLIN_1 = 100001,
        CREATURE_MONSTER_STONE_GOLEM_3 = 100002,
        CREATURE_MONSTER_ASSASSIN_2 = 100003,
        CREATURE_MONSTER_LIZARDMAN_4 = 100004,
        CREATURE_MONSTER_TOWER_GOLEM_5 = 100005,

        TRAP_SMALL_SPIKES = 200000,
        TRAP_LARGE_SPIKES = 200001,
        TRAP_POISON_SPIKES = 200002,

        /// <summary>
        /// LIFESTONE and ACTION_PENDANT fall inside the artifact range of 300000 to 399999.
        /// </summary>
        LIFESTONE = 300000,
        ACTION_PENDANT = 300001,

        SPROUT_WAYFARERS_BERRY = 400000,
        SPROUT_TOUCHY_CACTUS = 400001,

    }
}
