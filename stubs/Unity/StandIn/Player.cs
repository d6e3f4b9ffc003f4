// Stand-in of the Unity player for this game's console player: boot, scene registry and loading, frames, typed commands, show.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static class Player
    {
        internal sealed class SceneEntry
        {
            public int Index;
            public string Name;
            public Action Build;
        }

        private static readonly List<SceneEntry> s_Scenes = new List<SceneEntry>();
        private static readonly Dictionary<string, string> s_Options = new Dictionary<string, string>();
        private static SceneEntry s_PendingScene;
        private static AsyncOperation s_PendingOperation;

        internal static TextWriter Output { get; private set; } = Console.Out;
        public static string Version { get; set; } = "1.0.0";

        internal static bool IsEditor;
        internal static string DataPath = Path.GetFullPath("data");
        internal static bool QuitRequested;
        internal static Scene ActiveScene;

        // The value after --name, "" for a flag without a value, null when the option was not given.
        public static string GetOption(string name) => s_Options.TryGetValue(name, out string value) ? value : null;

        public static void RegisterScene(int buildIndex, string name, Action build) =>
            s_Scenes.Add(new SceneEntry { Index = buildIndex, Name = name, Build = build });

        public static int Run(string[] args, TextReader input, TextWriter output)
        {
            Output = output;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("--"))
                {
                    bool hasValue = i + 1 < args.Length && !args[i + 1].StartsWith("--");
                    s_Options[args[i].Substring(2)] = hasValue ? args[++i] : "";
                }
            }
            IsEditor = GetOption("editor") != null;
            if (int.TryParse(GetOption("seed"), out int seed))
            {
                UnityEngine.Random.InitState(seed);
            }
            if (!string.IsNullOrEmpty(GetOption("data")))
            {
                DataPath = Path.GetFullPath(GetOption("data"));
            }
            Directory.CreateDirectory(DataPath);
            Directory.CreateDirectory(Application.temporaryCachePath);

            World.Deferring = false;
            List<MethodInfo> boot = BootMethods();
            // Only SubsystemRegistration and BeforeSceneLoad methods ever run here. Unity also
            // runs AfterAssembliesLoaded and BeforeSplashScreen before the first scene, and
            // AfterSceneLoad after it. AfterSceneLoad is the attribute's default, so this stub
            // never calls a plain [RuntimeInitializeOnLoadMethod] method.
            RunBoot(boot, RuntimeInitializeLoadType.SubsystemRegistration, RuntimeInitializeLoadType.BeforeSceneLoad);
            SceneEntry first = FindScene(null, 0);
            if (first == null)
            {
                Debug.LogError("no scene with build index 0");
            }
            else
            {
                Load(first);
            }

            string line;
            while (!QuitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (line == "quit")
                {
                    break;
                }
                try
                {
                    Execute(line);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                // Unity's player runs frames on its own, but here time moves one frame after each
                // command line, plus the frames of wait. A blank line, a # line or quit runs no
                // frame.
                Frame();
            }
            Quit();
            output.Flush();
            return 0;
        }

        private static void Frame()
        {
            if (!QuitRequested)
            {
                World.RunFrame();
            }
        }

        // The message to every script of the scene, as the player sends OnApplicationQuit, Focus and Pause.
        private static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour b in World.Behaviours.Where(b => b.m_Awoken && !b.m_Destroyed).ToList())
            {
                World.CallMessage(b, message, args);
            }
        }

        private static void Quit()
        {
            Broadcast("OnApplicationQuit");
            Application.RaiseQuitting();
            // Newest roots first: what a scene made at play time goes before the scene's own managers.
            foreach (Transform root in Enumerable.Reverse(World.Roots.ToList()))
            {
                World.DestroyNow(root.gameObject);
            }
        }

        // The game's code: the scene builders' assemblies and those they reference that use the stand-in.
        private static List<MethodInfo> BootMethods()
        {
            string standIn = typeof(Player).Assembly.GetName().Name;
            List<Assembly> builders = s_Scenes.Select(s => s.Build.Method.DeclaringType.Assembly).Distinct().ToList();
            return builders.Concat(builders.SelectMany(a => a.GetReferencedAssemblies()).Where(r => r.Name != standIn).Select(Assembly.Load)
                    .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == standIn)))
                .Distinct()
                .SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)))
                .ToList();
        }

        private static void RunBoot(List<MethodInfo> methods, params RuntimeInitializeLoadType[] kinds)
        {
            foreach (RuntimeInitializeLoadType kind in kinds)
            {
                foreach (MethodInfo method in methods.Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>().loadType == kind))
                {
                    try
                    {
                        method.Invoke(null, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException ?? e);
                    }
                }
            }
        }

        internal static SceneEntry FindScene(string name, int index) =>
            s_Scenes.FirstOrDefault(s => name != null ? s.Name == name || ("Assets/Scenes/" + s.Name + ".unity") == name : s.Index == index);

        internal static bool RequestLoad(string name, AsyncOperation operation)
        {
            SceneEntry entry = FindScene(name, -1);
            if (entry == null)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return false;
            }
            s_PendingScene = entry;
            s_PendingOperation = operation;
            return true;
        }

        // The last frame stage: a sync load happens now; an async one climbs to 0.9 and waits for allowSceneActivation.
        internal static void ProcessPendingLoad()
        {
            if (s_PendingScene == null)
            {
                return;
            }
            AsyncOperation operation = s_PendingOperation;
            if (operation != null && operation.progress < 0.9f)
            {
                // Unity's progress follows the real load. Here it rises by a fixed 0.3 a frame, so
                // from 0 an async load reads 0.3, 0.6 and 0.9 over three frame ends. It activates
                // at the fourth, once allowSceneActivation is set.
                operation.progress = Math.Min(0.9f, operation.progress + 0.3f);
                return;
            }
            if (operation != null && !operation.allowSceneActivation)
            {
                return;
            }
            SceneEntry entry = s_PendingScene;
            s_PendingScene = null;
            s_PendingOperation = null;
            Load(entry);
            if (operation != null)
            {
                operation.progress = 1f;
                operation.isDone = true;
            }
        }

        private static void Load(SceneEntry entry)
        {
            Scene old = ActiveScene;
            foreach (Transform root in Enumerable.Reverse(World.Roots.ToList()))
            {
                GameObject go = root.gameObject;
                if (!go.m_DontDestroyOnLoad && (go.hideFlags & HideFlags.DontSave) != HideFlags.DontSave)
                {
                    World.DestroyNow(go);
                }
            }
            if (old.IsValid())
            {
                try
                {
                    SceneManager.RaiseUnloaded(old);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            ActiveScene = new Scene(entry.Name, entry.Index);
            Output.WriteLine("[scene] " + entry.Name);
            World.Deferring = true;
            try
            {
                entry.Build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                World.Deferring = false;
            }
            World.FlushPending();
        }

        private static void Execute(string line)
        {
            int pos = 0;
            string command = Token(line, ref pos);
            string path = Token(line, ref pos);
            switch (command)
            {
                case "click":
                case "rclick":
                    Do(path, go => UiInput.Click(go, command == "rclick"));
                    break;
                case "hover":
                    Do(path, UiInput.Enter);
                    break;
                case "leave":
                    Do(path, UiInput.Exit);
                    break;
                case "drag":
                    string target = Token(line, ref pos);
                    Do(path, go => Do(target, to => UiInput.Drag(go, to)));
                    break;
                case "type":
                    string text = line.Substring(pos).Trim();
                    if (text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\""))
                    {
                        text = text.Substring(1, text.Length - 2);
                    }
                    Do(path, go => UiInput.Type(go, text));
                    break;
                case "key":
                    UiInput.Key(path);
                    break;
                case "wait":
                    // Seconds count as frames of a fixed 1/60 s, not real time. For example, wait
                    // 0.5 runs 30 frames, and the command's own frame follows, so 31 run in all.
                    int frames = (int)Math.Round(double.Parse(path, CultureInfo.InvariantCulture) * 60.0);
                    for (int i = 0; i < frames && !QuitRequested; i++)
                    {
                        World.RunFrame();
                    }
                    break;
                case "show":
                    Show();
                    break;
                case "focus" when path == "on" || path == "off":
                    // A desktop window losing (or regaining) focus, with Run In Background off.
                    Broadcast("OnApplicationFocus", path == "on");
                    Broadcast("OnApplicationPause", path == "off");
                    break;
                default:
                    Debug.LogError("unknown command '" + command + "'");
                    break;
            }
        }

        // The next word, or a "quoted text" with spaces.
        private static string Token(string line, ref int pos)
        {
            while (pos < line.Length && char.IsWhiteSpace(line[pos]))
            {
                pos++;
            }
            if (pos < line.Length && line[pos] == '"')
            {
                int end = line.IndexOf('"', pos + 1);
                end = end < 0 ? line.Length : end;
                string quoted = line.Substring(pos + 1, end - pos - 1);
                pos = Math.Min(line.Length, end + 1);
                return quoted;
            }
            int start = pos;
            while (pos < line.Length && !char.IsWhiteSpace(line[pos]))
            {
                pos++;
            }
            return line.Substring(start, pos - start);
        }

        private static void Do(string path, Action<GameObject> action)
        {
            GameObject go = Resolve(path);
            if (go == null)
            {
                Debug.LogError("no object '" + path + "'");
                return;
            }
            action(go);
        }

        // The first active object, in hierarchy order, whose name (and its parents' names, for a path a/b) match; path#N: the Nth.
        private static GameObject Resolve(string path)
        {
            int hash = path.LastIndexOf('#');
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out int n))
            {
                return MatchesOf(path.Substring(0, hash)).Skip(n - 1).FirstOrDefault();
            }
            return MatchesOf(path).FirstOrDefault();
        }

        private static IEnumerable<GameObject> MatchesOf(string path)
        {
            string[] parts = path.Split('/');
            return World.SceneObjects().Where(go => go.activeInHierarchy && Matches(go.transform, parts));
        }

        private static bool Matches(Transform t, string[] parts)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.m_Parent)
            {
                if (t == null || t.gameObject.m_Name != parts[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static void Show()
        {
            foreach (GameObject go in World.SceneObjects().Where(g => g.activeInHierarchy).ToList())
            {
                string description = UiInput.Describe(go);
                if (description != null)
                {
                    Output.WriteLine(ShortPath(go) + ": " + description);
                }
            }
        }

        // The shortest path whose first match is go; else the path on which go comes earliest, with its #N.
        internal static string ShortPath(GameObject go)
        {
            string path = go.m_Name, best = path;
            int bestIndex = int.MaxValue;
            for (Transform t = go.transform; t != null && bestIndex > 1; t = t.m_Parent)
            {
                path = t == go.transform ? path : t.gameObject.m_Name + "/" + path;
                int index = MatchesOf(path).TakeWhile(g => g != go).Count() + 1;
                if (index < bestIndex)
                {
                    best = path;
                    bestIndex = index;
                }
            }
            return bestIndex == 1 ? best : best + "#" + bestIndex;
        }
    }
}
