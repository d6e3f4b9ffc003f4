using UnityEngine;

namespace DungeonTiles
{
    /// <summary>
    /// Associated adjacent wall. Set the adjacent wall
    /// inside the prefab to be able to switch it off.
    /// </summary>
    public class AssociatedAdjacentWall : MonoBehaviour
    {
        [SerializeField] private GameObject AdjacentWallInspector;
        
        private GameObject _adjacentWall;

        public GameObject AdjacentWall { get { return _adjacentWall; } }

        public void SetAdjacentWall(GameObject adjacentWall)
        {
            _adjacentWall = adjacentWall;
            // The value is mirrored into the serialized field so the assigned wall shows in the
            // Inspector. Reads go through AdjacentWall.
            AdjacentWallInspector = adjacentWall;
        }
    }
}
