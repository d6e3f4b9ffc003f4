/*
 * Item identifiers, with ITEM_NONE as 0. Keys and coins share their numbers with GameEntityId,
 * 1000 to 1101, and other items do not.
 */
namespace Enums 
{
    public enum ItemId
    {
        ITEM_NONE = 0,
        ITEM_IRON_KEY = 1000,
        ITEM_SILVER_KEY = 1001,
        ITEM_GOLDEN_KEY = 1002,
        ITEM_GOLD_COIN = 1100,
        ITEM_UNREGISTERED_COIN = 1101,
        /// <summary>
        /// Materials start at 2000 here but at 10000 in GameEntityId, so casting between the two
        /// enums maps RED_CRYSTALS wrongly.
        /// </summary>
        ITEM_RED_CRYSTALS = 2000,
        ITEM_RED_CRYSTAL_DUST = 2001,
        ITEM_GEMS = 2002,        
        ITEM_ANIMAGIC_CORE = 2003,
        ITEM_GEM_POWDER = 2004,
        ITEM_AZURE_CRYSTALS = 2005,
        ITEM_AZURE_CRYSTAL_DUST = 2006,
        ITEM_COLOSSUS_CORE = 2007,
        ITEM_TOME_PAGES = 2008,
        ITEM_WAYGATE_STONE = 3000,
        ITEM_IRON_PASSE_PARTOUT = 3001,
        ITEM_SILVER_PASSE_PARTOUT = 3002,
        ITEM_GOLDEN_PASSE_PARTOUT = 3003,
        ITEM_PRESTIGE_XP = 4000,
        ITEM_LIFESTONE = 5000,
        ITEM_ACTION_PENDANT = 5001,
    }
}
