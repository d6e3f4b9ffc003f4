/*
 * Hero identifiers; COMMON is 4 despite being listed first, and no member holds 0, the default.
 */
namespace Enums 
{
    public enum HeroId 
    {
        COMMON = 4,
        ADVENTURER = 1,
        WITCH = 2,
        DRUID = 3,
    }
}
