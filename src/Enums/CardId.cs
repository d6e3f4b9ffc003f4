namespace Enums
{
    /// <summary>
    /// Identifies every card. Values are explicit, so reordering the declarations keeps each
    /// identifier's number, and a new card needs a number no other member uses. NONE and EXAMPLE
    /// sit at 0 and 1, the dungeon tile at 10, and player cards run from 1000 upward; the highest
    /// in use is 1042, so 1043 is the next free number in that block.
    /// </summary>
    public enum CardId
    {
        NONE = 0,
        EXAMPLE = 1,

        // Dungeon Tiles
        DUNGEON_TILE = 10,

        // Player Cards

        // +Witch Cards
        LIFE_DRAIN = 1000,
        /// <summary>
        /// Witch cards run 1000 to 1005, before the element and box branch cards at 1006 and 1007.
        /// </summary>
        SHADOW_BOLT = 1001,
        FEAR = 1002,
        SOUL_TAP = 1003,
        LIGHTNING = 1004,
        MIRROR_AFFLICTION = 1005,

        // +Elements Branch
        FIREBOLT = 1006,

        // +Box Branch
        SUMMON_DOOR = 1007,

        // +Adventurer Cards
        WALL_HAMMER = 1008,
        /// <summary>
        /// Adventurer cards take 1008 to 1012, continuing the sequence without gaps.
        /// </summary>
        MINOR_HEALING = 1009,
        MINOR_HEALING_POTION = 1010,
        BAMBOO_SNACK = 1011,
        STAFF_SWIPE = 1012,
        
        // Druid Cards Here
        ENTANGLE = 1013,
        /// <summary>
        /// Druid cards take 1013 to 1016.
        /// </summary>
        WILD_FORM = 1014,
        STAFF_COMBO  = 1015,
        NATURE_SHIELD = 1016,

        //Passive Cards
        DEATH_PROMISE = 1017,
        /// <summary>
        /// Passive cards run from 1017 through 1042.
        /// </summary>
        SEALED_PACT = 1018,
        LAST_WORD = 1019,
        SHADOW_RADIANCE = 1020,
        SHADOW_SLASH = 1021,
        BLOOD_PACT = 1022,
        SOUL_BURST = 1023,
        SPIRITS_FLOW = 1024,
        THORN_LASH = 1025,
        CLINGY_VINES = 1026,
        ENDLESS_WHACKS = 1027,
        EARLY_STRIKE = 1028,
        MEDDLING_TANGLE = 1029,
        MEDITATION = 1030,
        WAYFARERS_BERRY = 1031,
        TOUCHY_CACTUS = 1032,
        SAGITTA = 1033,
        TRAP_IN_A_BOTTLE = 1034,
        DEATH_CAN_WAIT = 1035,
        SOUL_COLLECTOR = 1036,
        ANIMULA = 1037,
        AGONY = 1038,
        TORMENTUM = 1039,
        HEX = 1040,
        WHISKERED_DEVOURER = 1041,
        YOUR_LIFE_IS_MINE = 1042,

    }
}
