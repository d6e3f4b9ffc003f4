using System;
using System.Collections.Generic;

namespace Game.Save
{
    /// <summary>
    /// The spawn ledger of a saved run. Recorded is false in a save made without a ledger.
    /// </summary>
    [Serializable]
    public class EncounterSpawnLedgerSnapshot
    {
        public bool Recorded;
        public int OriginTurn;
        public List<EncounterSpawnEntry> Entries = new List<EncounterSpawnEntry>();
    }
}
