/*
 * Dungeon names; TEST_SIMPLE is the only entry and also the default 0.
 */
namespace Enums
{
    public enum DungeonNameEnum
    {
        TEST_SIMPLE = 0
    }
}
