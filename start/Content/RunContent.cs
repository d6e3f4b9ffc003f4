using System.Collections.Generic;
using System.Linq;
using Cards;
using Dungeon;
using Enums;
using Game;
using Game.Objective;
using UnityEngine;

namespace Start.Data
{
    /// <summary>
    /// The dungeons the hub offers: The Crypt (one floor), The Sunken Tower (floors), The Abyss (endless, the board
    /// shifts) and The Catacombs (one floor). Each is won by reaching its exit once. The Crypt deals a short deck of its
    /// own (one of each card below); the tower's floors are three rows high and deal their seven cards at once (the
    /// Crossing's level-scaled rolls among them, the tower being the dungeon whose level grows); the abyss
    /// is four rows high and deals crossings and lairs; the Catacombs deal the whole dungeon deck. Built once.
    /// </summary>
    public static class RunContent
    {
        private static List<GameSetupData> _setups;

        private static readonly string[] CryptDeck =
        {
            "TileCard_Corridor", "TileCard_Spring", "TileCard_Crossing", "TileCard_Corner", "TileCard_Gate", "TileCard_Halls",
            "SUMMON_DOOR", "TRAP_IN_A_BOTTLE",
        };

        public static IReadOnlyList<GameSetupData> Setups => _setups ?? (_setups = new List<GameSetupData>
        {
            Setup("crypt", Source(GameModeEnum.SINGLE, 5, 1, CryptDeck), 1, 3, GameEntityId.EXIT_DOOR),
            Setup("tower", Source(GameModeEnum.FLOORS, 3, 1, "TileCard_Corridor", "TileCard_Shrine", "TileCard_Lair", "TileCard_Halls",
                "TileCard_Crossing", "TOUCHY_CACTUS", "TRAP_IN_A_BOTTLE"), 2, 7,
                GameEntityId.EXIT_STAIRS_UP),
            Setup("abyss", Source(GameModeEnum.INFINITE, 4, 2, "TileCard_Crossing", "TileCard_Lair"), 3, 3, GameEntityId.EXIT_DOOR),
            Setup("catacombs", DungeonContent.Source(GameModeEnum.SINGLE), 1, 3, GameEntityId.EXIT_DOOR),
        });

        /// <summary>
        /// The mode's dungeon on a board <paramref name="sizeY"/> rows high with the exit on the top row, dealing
        /// <paramref name="copies"/> of each named card.
        /// </summary>
        private static DungeonSource Source(GameModeEnum mode, int sizeY, int copies, params string[] cards)
        {
            DungeonSource source = Object.Instantiate(DungeonContent.Source(mode));
            source.name = "Dungeon_" + mode;
            List<CardDefinition> deck = new List<CardDefinition>();
            foreach (string card in cards)
            {
                deck.AddRange(Enumerable.Repeat(DungeonContent.Source(mode).DungeonDeck.First(definition => definition.name == card), copies));
            }
            StandIn.Content.Set(source, "_sizeY", sizeY);
            StandIn.Content.Set(source, "_exitY", sizeY - 1);
            StandIn.Content.Set(source, "_dungeonDeck", deck);
            return source;
        }

        private static GameSetupData Setup(string tag, DungeonSource source, int tier, int handSize, GameEntityId exit)
        {
            GameSetupData setup = ScriptableObject.CreateInstance<GameSetupData>();
            setup.name = "Dungeon_" + tag;
            StandIn.Content.Set(setup, "_dungeonTag", tag);
            StandIn.Content.Set(setup, "_dungeonNameLabel", "dungeon_" + tag + "_name");
            StandIn.Content.Set(setup, "_dungeonDescriptionLabel", "dungeon_" + tag + "_desc");
            StandIn.Content.Set(setup, "_dungeonSource", source);
            StandIn.Content.Set(setup, "_tier", tier);
            StandIn.Content.Set(setup, "_defaultEncounterDefinition", DungeonContent.DefaultPack);
            StandIn.Content.Set(setup, "_dungeonHandSize", handSize);

            GameObjectiveEncounter objective = StandIn.Content.MakePrefab("ReachTheExit", typeof(GameObjectiveEncounter))
                .GetComponent<GameObjectiveEncounter>();
            StandIn.Content.Set(objective, "_entityId", exit);
            StandIn.Content.Set(setup, "_objectives", new List<GameObjective> { objective });
            return setup;
        }
    }
}
