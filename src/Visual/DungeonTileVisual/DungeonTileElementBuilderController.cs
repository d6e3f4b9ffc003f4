using UnityEngine;

namespace Visual.DungeonTileVisual
{
    /// <summary>
    /// Finishes a tileset piece once it stands in its tile: shows one of its variants.
    /// </summary>
    public class DungeonTileElementBuilderController : MonoBehaviour
    {
        [SerializeField] private GameObject[] _variants = new GameObject[0];

        public void Build()
        {
            if (_variants.Length == 0)
            {
                return;
            }
            // Chosen by where the piece stands, so the run's random draws (deals, spawns) are left as they are.
            Vector3 position = transform.position;
            int chosen = Mathf.FloorToInt(Mathf.Abs(position.x * 3f + position.z * 5f)) % _variants.Length;
            for (int i = 0; i < _variants.Length; i++)
            {
                _variants[i].SetActive(i == chosen);
            }
        }
    }
}
