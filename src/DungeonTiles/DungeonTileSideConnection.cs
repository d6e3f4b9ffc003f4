using Enums;
using Helpers;
using UnityEngine;

namespace DungeonTiles
{
    /// <summary>
    /// A piece standing on one of the eight side slots of its tile (an opening, a wall, a door). The slot is read
    /// from where the piece stands in the tile: N1/N2 on the north edge from west to east, then clockwise.
    /// </summary>
    public class DungeonTileSideConnection : MonoBehaviour
    {
        /// <summary>
        /// Share of the half tile beyond which a piece counts as standing on the edge.
        /// </summary>
        private const float EdgeThreshold = 0.75f;

        private TileConnectionsEnum _relativeConnectionSide = TileConnectionsEnum.NONE;

        public TileConnectionsEnum RelativeConnectionSide => _relativeConnectionSide;

        /// <summary>
        /// True when the piece stands on a side slot of its tile.
        /// </summary>
        public bool IsSideConnection => _relativeConnectionSide != TileConnectionsEnum.NONE;

        public void SetConnectionSide(TileConnectionsEnum side)
        {
            _relativeConnectionSide = side;
        }

        public void EvaluateSideConnection()
        {
            DungeonTileController tile = DungeonTileHelper.FindMyDungeonTile(gameObject, 6);
            if (tile == null)
            {
                return;
            }
            Vector3 local = tile.transform.InverseTransformPoint(transform.position);
            _relativeConnectionSide = SideAt(local.x, local.z);
        }

        /// <summary>
        /// The slot at a tile-local point, or NONE when the point is not on an edge.
        /// </summary>
        public static TileConnectionsEnum SideAt(float x, float z)
        {
            float half = DungeonTileController.TileSize * 0.5f;
            if (Mathf.Max(Mathf.Abs(x), Mathf.Abs(z)) < half * EdgeThreshold)
            {
                return TileConnectionsEnum.NONE;
            }
            if (Mathf.Abs(z) >= Mathf.Abs(x))
            {
                if (z > 0)
                {
                    return x < 0 ? TileConnectionsEnum.N1 : TileConnectionsEnum.N2;
                }
                return x > 0 ? TileConnectionsEnum.S1 : TileConnectionsEnum.S2;
            }
            if (x > 0)
            {
                return z > 0 ? TileConnectionsEnum.E1 : TileConnectionsEnum.E2;
            }
            return z < 0 ? TileConnectionsEnum.O1 : TileConnectionsEnum.O2;
        }
    }
}
