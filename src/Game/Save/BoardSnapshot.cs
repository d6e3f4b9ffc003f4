using System;
using System.Collections.Generic;

namespace Game.Save
{
    /// <summary>
    /// The board of a saved run: its grid size and every placed tile.
    /// </summary>
    [Serializable]
    public class BoardSnapshot
    {
        public int GridSizeX;
        public int GridSizeY;
        public List<TileSnapshot> Tiles = new List<TileSnapshot>();
    }
}
