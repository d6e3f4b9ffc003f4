/*
 * How a game ended: victory, defeat or retreat, with VICTORY as the default value 0.
 */
namespace Enums
{
    public enum GameEndOutcome
    {
        VICTORY = 0,
        DEFEAT = 1,
        RETREAT = 2,
    }
}
