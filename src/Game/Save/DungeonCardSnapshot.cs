using System;

namespace Game.Save
{
    /// <summary>
    /// A dungeon card dealt in the hand: its place in the dungeon's deck list and, for a tile card,
    /// the encounters its tile holds.
    /// </summary>
    [Serializable]
    public class DungeonCardSnapshot
    {
        public int DeckIndex;
        public bool HasTile;
        public TileSnapshot Tile;
    }
}
