// Stand-in of Unity's SceneManagement for this game's console player: scenes are builder functions registered with StandIn.Player.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
        public string path => name == null ? null : "Assets/Scenes/" + name + ".unity";
        public bool isLoaded => name != null;
        public bool IsValid() => name != null;
        public override bool Equals(object obj) => obj is Scene other && other.buildIndex == buildIndex && other.name == name;
        public override int GetHashCode() => buildIndex;
        public static bool operator ==(Scene a, Scene b) => a.Equals(b);
        public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene> sceneUnloaded;

        public static Scene GetActiveScene() => StandIn.Player.ActiveScene;
        public static void LoadScene(string sceneName) => StandIn.Player.RequestLoad(sceneName, -1, null);
        public static void LoadScene(int sceneBuildIndex) => StandIn.Player.RequestLoad(null, sceneBuildIndex, null);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var operation = new AsyncOperation();
            return StandIn.Player.RequestLoad(sceneName, -1, operation) ? operation : null;
        }

        internal static void RaiseUnloaded(Scene scene) => sceneUnloaded?.Invoke(scene);
    }
}
