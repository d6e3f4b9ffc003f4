using Managers;

namespace Helpers
{
    /// <summary>
    /// Property keys of the account's per-dungeon records, and account lookups.
    /// </summary>
    public static class AccountDataHelper
    {
        /// <summary>Runs played in the dungeon.</summary>
        public static string GetDungeonTagPropertyKey(string dungeonTag)
        {
            return "dungeon_" + dungeonTag;
        }

        /// <summary>Highest floor reached in the dungeon.</summary>
        public static string GetDungeonTagMaxLevelPropertyKey(string dungeonTag)
        {
            return "dungeon_" + dungeonTag + "_max_level";
        }

        /// <summary>Deepest shift reached in the dungeon.</summary>
        public static string GetDungeonTagMaxDeepPropertyKey(string dungeonTag)
        {
            return "dungeon_" + dungeonTag + "_max_deep";
        }

        /// <summary>Victories in the dungeon.</summary>
        public static string GetDungeonTagVictoryPropertyKey(string dungeonTag)
        {
            return "dungeon_" + dungeonTag + "_victory";
        }

        /// <summary>Whether the open campaign has the quest completed.</summary>
        public static bool IsQuestCompleted(Quests.Quest quest)
        {
            return GlobalManager.GameContext.AccountData.IsQuestCompleted(quest.Id);
        }
    }
}
