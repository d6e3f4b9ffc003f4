/*
 * Guild resource types gold, crystals and gems, with NONE as the default 0.
 */
namespace Enums 
{
    public enum GuildResourceTypeEnum
    {
        NONE = 0,
        GOLD = 1,
        CRYSTALS = 2,
        GEMS = 3,
    }
}
