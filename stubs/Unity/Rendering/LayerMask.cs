// Stand-in of UnityEngine.LayerMask for this game's console player: built-in layers, other names get user layers 8+ on first use.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly List<string> s_Names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
        };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int index = s_Names.IndexOf(layerName);
            if (index >= 0) return index;
            s_Names.Add(layerName);
            return s_Names.Count - 1;
        }
    }
}
