// Stand-in of Unity's SceneManagement for this game's console player: scenes are builder functions registered with StandIn.Player.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
        /// <summary>
        /// The path is built from the name under a fixed folder here, whereas Unity reports the
        /// scene's real asset path.
        /// </summary>
        public string path => name == null ? null : "Assets/Scenes/" + name + ".unity";
        public bool IsValid() => name != null;
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene> sceneUnloaded;

        public static Scene GetActiveScene() => StandIn.Player.ActiveScene;
        public static void LoadScene(string sceneName) => StandIn.Player.RequestLoad(sceneName, null);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            return StandIn.Player.RequestLoad(sceneName, operation) ? operation : null;
        }

        internal static void RaiseUnloaded(Scene scene) => sceneUnloaded?.Invoke(scene);
    }
}
