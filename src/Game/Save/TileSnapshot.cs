using System;
using System.Collections.Generic;

namespace Game.Save
{
    /// <summary>
    /// One tile: on the board with its grid place, or on a dungeon card in the hand.
    /// </summary>
    [Serializable]
    public class TileSnapshot
    {
        public string TilePrefabKey;
        public int X;
        public int Y;
        public int Rotation;
        public bool Placed;
        public List<int> RoomsExplored = new List<int>();
        public List<EncounterSnapshot> Encounters = new List<EncounterSnapshot>();
        public List<EncounterSnapshot> Doors = new List<EncounterSnapshot>();
        public List<string> BrokenWalls = new List<string>();
        public List<string> AbsentPresences = new List<string>();
        public int OpenConnections;
    }
}
