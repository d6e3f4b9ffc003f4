using System;
using Enums;

namespace Game.Save
{
    /// <summary>
    /// The spawn counts of one entity id in the spawn ledger.
    /// </summary>
    [Serializable]
    public class EncounterSpawnEntry
    {
        public GameEntityId EntityId;
        public int FloorCount;
        public int RunCount;
        public int LastSpawnTurn;
    }
}
