/*
 * Bundles a tile prefab with the position and rotation at which to place it.
 */
using UnityEngine;

namespace Dungeon
{
    public struct DungeonTilePositioning
    {
        public GameObject TilePrefab;
        public Vector3 Position;
        public Quaternion Rotation;
    }
}
