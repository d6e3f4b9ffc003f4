using Enums;
using UnityEngine;

namespace DungeonTiles
{
    /// <summary>
    /// The sides of a tile (relative to the tile) that stay walls whatever happens: no hammer opens them.
    /// </summary>
    public class SideConnectionProcessMask : MonoBehaviour
    {
        [SerializeField] private TileConnectionsEnum _relativeDefinitiveWalls = TileConnectionsEnum.NONE;

        public TileConnectionsEnum RelativeDefinitiveWalls => _relativeDefinitiveWalls;
    }
}
