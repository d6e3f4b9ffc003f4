// Stand-in of Unity's Resources for this game's console player: assets registered by content code under a path.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly List<KeyValuePair<string, Object>> s_Assets = new List<KeyValuePair<string, Object>>();

        public static T Load<T>(string path) where T : Object => s_Assets.Where(a => a.Key == path).Select(a => a.Value).OfType<T>().FirstOrDefault();

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = path.TrimEnd('/');
            return s_Assets.Where(a => folder.Length == 0 || a.Key == folder || a.Key.StartsWith(folder + "/")).Select(a => a.Value).OfType<T>().ToArray();
        }
    }
}
