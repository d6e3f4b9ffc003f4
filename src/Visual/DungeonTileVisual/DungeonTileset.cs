using System;
using System.Collections.Generic;
using Enums;
using UnityEngine;

namespace Visual.DungeonTileVisual
{
    /// <summary>
    /// The models of one dungeon look: one prefab per tile element kind.
    /// </summary>
    [CreateAssetMenu(menuName = "Dungeon/Tileset")]
    public class DungeonTileset : ScriptableObject
    {
        [Serializable]
        public struct TilesetEntry
        {
            public TileElementEnum Type;
            public GameObject Prefab;
        }

        [SerializeField] private List<TilesetEntry> _entries = new List<TilesetEntry>();

        public GameObject GetPrefabByType(TileElementEnum type)
        {
            return _entries.Find(entry => entry.Type == type).Prefab;
        }
    }
}
