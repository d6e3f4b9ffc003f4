namespace Enums
{
    /// <summary>
    /// Inclusive first and last identifier bounds for each GameEntityId family. Neighbouring blocks
    /// such as keys, 1000 to 1099, and coins, 1100 to 1199, touch without overlapping. Gaps such as
    /// 5100 to 9999 belong to no family.
    /// </summary>
    public enum GameEntityIdRange
    {
        NONE = 0,

        // *** RESOURCES ***
        KEY_FIRST_ID = 1000,
        KEY_LAST_ID = 1099,

        COIN_FIRST_ID = 1100,
        COIN_LAST_ID = 1199,
        
        DOOR_FIRST_ID = 2000,
        DOOR_LAST_ID = 2999,

        WEAPON_FIRST_ID = 3000,
        WEAPON_LAST_ID = 3999,

        CHEST_FIRST_ID = 4000,
        CHEST_LAST_ID = 4999,

        /// <summary>
        /// Fountains hold only 5000 to 5099, far narrower than the thousand-wide blocks before
        /// them.
        /// </summary>
        FOUNTAIN_FIRST_ID = 5000,
        FOUNTAIN_LAST_ID = 5099,

        MATERIAL_FIRST_ID = 10000,
        MATERIAL_LAST_ID = 19999,

        QUEST_ITEM_FIRST_ID = 20000,
        QUEST_ITEM_LAST_ID = 29999,

        CREATURE_FIRST_ID = 100000,
        CREATURE_LAST_ID = 199999,

        TRAP_FIRST_ID = 200000,
        TRAP_LAST_ID = 299999,

        ARTIFACTS_FIRST_ID = 300000,
        ARTIFACTS_LAST_ID = 399999,

        SPROUT_FIRST_ID = 400000,
        SPROUT_LAST_ID = 409999,

    }
}
