using System;
using System.Collections.Generic;
using Enums;

namespace Game.Save
{
    /// <summary>
    /// The root of a saved run: the context counters, the player, the decks, the board and the
    /// spawn ledger.
    /// </summary>
    [Serializable]
    public class RunSnapshot
    {
        public string DungeonTag;
        public HeroId HeroId;
        public int GameTurnNumber;
        public int DungeonLevel;
        public int CompletedFloorCount;
        public int DungeonShiftCount;
        public int RunPrestigeLevel;

        public int UnitHP;
        public int ActionPoints;
        public List<ResourceAmount> Resources = new List<ResourceAmount>();
        /// <summary>The run bag by item id, the items the guild sent with the run apart.</summary>
        public List<ResourceAmount> BagItems = new List<ResourceAmount>();
        public List<ResourceAmount> GuildItems = new List<ResourceAmount>();
        public List<BuffSnapshot> PlayerBuffs = new List<BuffSnapshot>();

        public int TotalTilePlaced;
        public int TotalExploredTiles;
        public List<ResourceAmount> InteractedEntities = new List<ResourceAmount>();

        public DeckSnapshot Deck = new DeckSnapshot();
        public List<int> DungeonDeckOrder = new List<int>();
        public List<DungeonCardSnapshot> DungeonHand = new List<DungeonCardSnapshot>();
        public BoardSnapshot Board = new BoardSnapshot();
        public EncounterSpawnLedgerSnapshot SpawnLedger = new EncounterSpawnLedgerSnapshot();
        public List<int> ObjectiveCounts = new List<int>();
    }
}
