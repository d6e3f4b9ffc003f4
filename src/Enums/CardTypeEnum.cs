namespace Enums
{
    /// <summary>
    /// Starts at 1, so default(CardTypeEnum) is 0 and matches no member.
    /// </summary>
    public enum CardTypeEnum
    {
        // dungeon cards
        DUNGEON_TILE = 1,
        DUNGEON_SPELL = 2,
        // player cards
        COMBAT_SPELL = 3, // generic combat spell that can be played anytime
        PLAYER_SPELL = 4, // various cards that can be played in a combat
        PASSIVE = 5,
    }
}
