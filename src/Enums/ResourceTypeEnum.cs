/*
 * Resource types grouped by hundreds, such as 100s for coins, 200s for keys and 400s for crystals
 * and pages.
 */
namespace Enums 
{
	public enum ResourceTypeEnum
	{
		NONE = 0,
		ACTION_POINTS = 1,
		XP = 10,
		GOLD = 100,
		UNREGISTERED_COINS = 101,
		IRON_KEYS = 200,
		SILVER_KEYS = 201,
		GOLDEN_KEYS = 202,
		DUNGEON_KEYS = 203,
		WEAPONS = 300,
		RED_CRYSTALS = 400,
		RED_CRYSTAL_DUST = 401,
		GEMS = 402,
		AZURE_CRYSTALS = 403,
		TOME_PAGES = 404,		
	}
}
