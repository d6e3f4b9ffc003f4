/*
 * Outcome of a dungeon path check, either reached, open or closed; REACHED is the default 0.
 */
namespace Enums
{
    public enum DungeonPathOutcomeEnum
    {
        REACHED,
        OPEN,
        CLOSED
    }
}
