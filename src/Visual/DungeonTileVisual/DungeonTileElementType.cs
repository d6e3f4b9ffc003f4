using Enums;
using UnityEngine;

namespace Visual.DungeonTileVisual
{
    /// <summary>
    /// Marks a tile piece with its element kind, which the tileset resolves to its own model.
    /// </summary>
    public class DungeonTileElementType : MonoBehaviour
    {
        [SerializeField] private TileElementEnum _type;

        public TileElementEnum Type => _type;
    }
}
