/*
 * Item quality tiers rising by value from COMMON at 0 to LEGENDARY at 5.
 */
namespace Enums
{
    public enum ItemQualityEnum
    {
        COMMON = 0,
        RARE = 1,
        MAGIC = 2,
        ARCANE = 3,
        ARTIFACT = 4,
        LEGENDARY = 5
    }
}
