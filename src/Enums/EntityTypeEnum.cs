/*
 * Kinds of game entity, from tables and card kinds to tiles, encounters, items and grid walls.
 * Values are explicit, so changing the declaration order keeps every number, and 14 is the next
 * unused value.
 */
namespace Enums
{
    public enum EntityTypeEnum
    {
        NONE = 0,
        DUNGEON_TABLE = 1,
        CARD_TABLE = 2,
        DUNGEON_TILE_CARD = 3,
        DUNGEON_SPELL_CARD = 4,
        COMBAT_SPELL_CARD = 5,
        ITEM_CARD = 6,
        DUNGEON_TILE = 7,
        ENCOUNTER = 8,
        ITEM = 9,
        GRID_WALL = 10,
        DUNGEON_TILE_DEFINITION = 11,
        PLAYER_SPELL_CARD = 12, // close range card for a hero
        PASSIVE_CARD = 13,
        
    }
}
