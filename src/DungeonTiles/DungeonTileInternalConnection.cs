using UnityEngine;

namespace DungeonTiles
{
    /// <summary>
    /// A wall between two rooms of the same tile. Breaking it switches its RoomConnection on, which links the rooms.
    /// </summary>
    public class DungeonTileInternalConnection : MonoBehaviour
    {
        [SerializeField] private bool _isInternalConnection;
        [SerializeField] private DungeonTileRoom[] _rooms = new DungeonTileRoom[0];
        [Tooltip("Off while the wall stands; switched on when it is broken.")]
        [SerializeField] private Transform _roomConnection;
        [SerializeField] private DungeonTileInternalConnection[] _associatedWallConnections = new DungeonTileInternalConnection[0];

        public bool IsInternalConnection => _isInternalConnection;
        public Transform RoomConnection => _roomConnection;
        public DungeonTileRoom[] Rooms => _rooms;

        /// <summary>
        /// The other wall pieces of the same wall, broken together with this one.
        /// </summary>
        public DungeonTileInternalConnection[] GetAssociatedWallConnections()
        {
            return _associatedWallConnections;
        }

        /// <summary>
        /// Takes over the connection data of the placeholder this piece replaces.
        /// </summary>
        public void Import(DungeonTileInternalConnection other)
        {
            _isInternalConnection = other._isInternalConnection;
            _rooms = other._rooms;
            _roomConnection = other._roomConnection;
            _associatedWallConnections = other._associatedWallConnections;
        }
    }
}
