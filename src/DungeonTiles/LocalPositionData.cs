/*
 * Serializable pair of local position and rotation, so Unity can store it inside serialized data.
 */
using System;
using UnityEngine;

namespace DungeonTiles
{
    [Serializable]
    public struct LocalPositionData
    {
        public Vector3 LocalPosition;
        public Quaternion LocalRotation;
    }
}
