/*
 * Semantic families for entities. The members use implicit values 0 to 11 in declaration order, so
 * inserting one mid-list renumbers every member after it.
 */
namespace Enums 
{
    // Entities are semantically grouped in "families"
    public enum EntityFamilyTypeEnum
    {
        KEYS = 0,
        COINS,
        DOORS,
        WEAPONS,
        CREATURES,
        TRAPS,
        MATERIALS,
        ARTIFACTS,
        CHESTS,
        QUEST_ITEMS,
        SPROUTS,
        FOUNTAINS,
    }
}
