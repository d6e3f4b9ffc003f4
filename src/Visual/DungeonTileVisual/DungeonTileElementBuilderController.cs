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
            int chosen = Random.Range(0, _variants.Length);
            for (int i = 0; i < _variants.Length; i++)
            {
                _variants[i].SetActive(i == chosen);
            }
        }
    }
}
