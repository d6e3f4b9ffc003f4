using System.Collections.Generic;
using Enums;
using Game;
using Game.Objective;
using UnityEngine;

namespace Start.Data
{
    /// <summary>
    /// The dungeons the hub offers, one per game mode: The Crypt (one floor), The Sunken Tower (floors) and The Abyss
    /// (endless, the board shifts). Each is won by reaching its exit once. Built once.
    /// </summary>
    public static class RunContent
    {
        private static List<GameSetupData> _setups;

        public static IReadOnlyList<GameSetupData> Setups => _setups ?? (_setups = new List<GameSetupData>
        {
            Setup("crypt", GameModeEnum.SINGLE, 1, GameEntityId.EXIT_DOOR),
            Setup("tower", GameModeEnum.FLOORS, 2, GameEntityId.EXIT_STAIRS_UP),
            Setup("abyss", GameModeEnum.INFINITE, 3, GameEntityId.EXIT_DOOR),
        });

        private static GameSetupData Setup(string tag, GameModeEnum mode, int tier, GameEntityId exit)
        {
            GameSetupData setup = ScriptableObject.CreateInstance<GameSetupData>();
            setup.name = "Dungeon_" + tag;
            StandIn.Content.Set(setup, "_dungeonTag", tag);
            StandIn.Content.Set(setup, "_dungeonNameLabel", "dungeon_" + tag + "_name");
            StandIn.Content.Set(setup, "_dungeonDescriptionLabel", "dungeon_" + tag + "_desc");
            StandIn.Content.Set(setup, "_dungeonSource", DungeonContent.Source(mode));
            StandIn.Content.Set(setup, "_tier", tier);
            StandIn.Content.Set(setup, "_defaultEncounterDefinition", DungeonContent.DefaultPack);
            StandIn.Content.Set(setup, "_dungeonHandSize", 3);

            GameObjectiveEncounter objective = StandIn.Content.MakePrefab("ReachTheExit", typeof(GameObjectiveEncounter))
                .GetComponent<GameObjectiveEncounter>();
            StandIn.Content.Set(objective, "_entityId", exit);
            StandIn.Content.Set(setup, "_objectives", new List<GameObjective> { objective });
            return setup;
        }
    }
}
