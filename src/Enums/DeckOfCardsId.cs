/*
 * Identifies the dungeon deck and the player deck, with NONE as the default 0.
 */
namespace Enums
{
    public enum DeckOfCardsId
    {
        NONE = 0,
        DUNGEON_DECK = 1,
        PLAYER_DECK = 2
    }
}
