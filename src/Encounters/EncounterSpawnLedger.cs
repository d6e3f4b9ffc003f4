using System.Collections.Generic;
using Game.Save;
using Helpers;

namespace Encounters
{
    // Records every encounter that's actually spawned during a run, with how often it
    // has spawned on the current floor and across the whole run, and the game turn of
    // its most recent spawn.
    public class EncounterSpawnLedger
    {
        /// <summary>
        /// Record always raises FloorCount and RunCount together, and only ResetFloorCounts lowers
        /// one without the other.
        /// </summary>
        private class Entry
        {
            public int FloorCount;
            public int RunCount;
            public int LastSpawnTurn; // game turn of the most recent spawn
        }

        private readonly Dictionary<Enums.GameEntityId, Entry> _entries = new Dictionary<Enums.GameEntityId, Entry>();

        // Turn at the start of the current run, set by Reset().
        private int _originTurn;

        public int OriginTurn { get { return _originTurn; } }

        // Full wipe - the whole run starts fresh.
        public void Reset(int originTurn)
        {
            _entries.Clear();
            _originTurn = originTurn;
        }

        // Clears only the per-floor counters, keeping the per-run counters.
        public void ResetFloorCounts()
        {
            // Entries are zeroed rather than removed, so run counts and last spawn turns carry
            // over to the next floor.
            foreach (Entry entry in _entries.Values)
            {
                entry.FloorCount = 0;
            }
        }

        public void Record(Enums.GameEntityId entityId, int gameTurn)
        {
            // NONE never gets an entry, so any lookup for it returns 0 or false.
            if (entityId == Enums.GameEntityId.NONE)
            {
                return;
            }

            // The first spawn of an entity creates its entry, and later spawns reuse it.
            if (!_entries.TryGetValue(entityId, out var entry))
            {
                entry = new Entry();
                _entries.Add(entityId, entry);
            }

            entry.FloorCount++;
            entry.RunCount++;
            entry.LastSpawnTurn = gameTurn;
        }

        // Times this entity has been spawned so far on the current dungeon floor.
        public int GetFloorCount(Enums.GameEntityId entityId)
        {
            return _entries.TryGetValue(entityId, out var entry) ? entry.FloorCount : 0;
        }

        // Times this entity has been spawned so far across the whole run.
        public int GetRunCount(Enums.GameEntityId entityId)
        {
            return _entries.TryGetValue(entityId, out var entry) ? entry.RunCount : 0;
        }

        // Game turn of this entity's most recent spawn in the current run. False if
        // it isn't in this run's ledger.
        public bool TryGetLastSpawnTurn(Enums.GameEntityId entityId, out int gameTurn)
        {
            gameTurn = 0;
            if (!_entries.TryGetValue(entityId, out var entry))
            {
                return false;
            }
            gameTurn = entry.LastSpawnTurn;
            return true;
        }

        // Times any entity belonging to the given encounter family has been spawned so far
        // on the current dungeon floor (sum over its members).
        public int GetFloorCount(Enums.EntityFamilyTypeEnum family)
        {
            int total = 0;
            foreach (var pair in _entries)
            {
                if (IsInFamily(pair.Key, family))
                {
                    total += pair.Value.FloorCount;
                }
            }
            return total;
        }

        // Times any entity belonging to the given encounter family has been spawned so far
        // across the whole run (sum over its members).
        public int GetRunCount(Enums.EntityFamilyTypeEnum family)
        {
            int total = 0;
            foreach (var pair in _entries)
            {
                if (IsInFamily(pair.Key, family))
                {
                    total += pair.Value.RunCount;
                }
            }
            return total;
        }

        // Game turn of the most recent spawn among all entities of the given family in the
        // current run. False if no member has spawned this run.
        public bool TryGetLastSpawnTurn(Enums.EntityFamilyTypeEnum family, out int gameTurn)
        {
            bool found = false;
            gameTurn = 0;
            foreach (var pair in _entries)
            {
                if (!IsInFamily(pair.Key, family))
                {
                    continue;
                }
                // This keeps the highest turn among the members. The found flag lets the first
                // member's turn stand even when it is 0 or negative. For example, members last
                // spawned on turns 12 and 30 give 30.
                if (!found || pair.Value.LastSpawnTurn > gameTurn)
                {
                    gameTurn = pair.Value.LastSpawnTurn;
                }
                found = true;
            }
            return found;
        }

        private static bool IsInFamily(Enums.GameEntityId entityId, Enums.EntityFamilyTypeEnum family)
        {
            // An entity with no family never matches, so it is left out of every family total.
            return Helpers.GameEntityHelper.TryGetFamily(entityId, out var memberFamily) && memberFamily == family;
        }

        public EncounterSpawnLedgerSnapshot CaptureSnapshot()
        {
            var snapshot = new EncounterSpawnLedgerSnapshot
            {
                Recorded = true,
                OriginTurn = _originTurn,
            };

            // Keys are sorted by enum value so the snapshot lists entries in the same order every
            // time, whatever order the dictionary holds them in.
            var keys = new List<Enums.GameEntityId>(_entries.Keys);
            keys.Sort();
            foreach (var key in keys)
            {
                var entry = _entries[key];
                snapshot.Entries.Add(new EncounterSpawnEntry
                {
                    EntityId = key,
                    FloorCount = entry.FloorCount,
                    RunCount = entry.RunCount,
                    LastSpawnTurn = entry.LastSpawnTurn,
                });
            }

            return snapshot;
        }

        public void ApplySnapshot(EncounterSpawnLedgerSnapshot snapshot, int restoredTurn)
        {
            // Without a recorded ledger, counting restarts from the restored turn with no entries.
            if (snapshot == null || !snapshot.Recorded)
            {
                // No usable ledger in the save file - reset from scratch.
                Reset(restoredTurn);
                return;
            }

            // Reset runs first so nothing from before the load survives. If an id appears twice in
            // the snapshot, the indexer lets the later entry win.
            Reset(snapshot.OriginTurn);
            foreach (var entry in snapshot.Entries)
            {
                if (entry.EntityId == Enums.GameEntityId.NONE)
                {
                    continue;
                }
                _entries[entry.EntityId] = new Entry
                {
                    FloorCount = entry.FloorCount,
                    RunCount = entry.RunCount,
                    LastSpawnTurn = entry.LastSpawnTurn,
                };
            }
        }
    }
}
