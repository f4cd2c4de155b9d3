// Stand-in for the Unity engine's runtime: frame loop, time, level loading, resources and logging.
// Scenes are not part of it: loading a level only changes the loaded level's name and index.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Only in the stand-in: the host calls Update once a frame, as Unity's player loop would.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<IEnumerator> coroutines = new List<IEnumerator>();
        internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();

        public static bool quit { get; internal set; }

        /// <summary>
        /// Advances time, calls Start before a behaviour's first Update and Update on every active
        /// behaviour, steps the coroutines one yield and the level loads one frame.
        /// </summary>
        public static void Update(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            var behaviours = Object.FindObjectsOfType<MonoBehaviour>(false).Where(b => b.enabled).ToArray();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (var behaviour in behaviours)
            {
                behaviour.Call("Update");
            }
            foreach (var routine in coroutines.ToArray())
            {
                if (!routine.MoveNext())
                {
                    coroutines.Remove(routine);
                }
            }
            foreach (var load in loads.ToArray())
            {
                load.Step();
            }
        }

        /// <summary>
        /// An empty scene at time 0, as at the player's start.
        /// </summary>
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            loads.Clear();
            Time.time = Time.realtimeSinceStartup = Time.deltaTime = 0;
            Application.loadedLevelName = string.Empty;
            Resources.UnloadUnusedAssets();
            quit = false;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public static class Application
    {
        private static readonly List<string> levels = new List<string> { string.Empty };

        public static string loadedLevelName { get; internal set; } = string.Empty;

        public static int loadedLevel
        {
            get { return levels.IndexOf(loadedLevelName); }
        }

        public static bool isLoadingLevel
        {
            get { return Engine.loads.Count > 0; }
        }

        public static string persistentDataPath
        {
            get { return Path.Combine(Path.GetTempPath(), "Shooter"); }
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            var operation = new AsyncOperation(levelName);
            Engine.loads.Add(operation);
            return operation;
        }

        public static void LoadLevelAdditive(string levelName)
        {
        }

        public static void Quit()
        {
            Engine.quit = true;
        }

        internal static void Loaded(string levelName)
        {
            if (!levels.Contains(levelName))
            {
                levels.Add(levelName);
            }
            loadedLevelName = levelName;
        }
    }

    /// <summary>
    /// A level load that finishes over four frames.
    /// </summary>
    public class AsyncOperation
    {
        private readonly string levelName;

        internal AsyncOperation(string levelName)
        {
            this.levelName = levelName;
        }

        public float progress { get; private set; }

        public bool isDone
        {
            get { return progress >= 1f; }
        }

        internal void Step()
        {
            progress += 0.25f;
            if (isDone)
            {
                Engine.loads.Remove(this);
                Application.Loaded(levelName);
            }
        }
    }

    /// <summary>
    /// Placeholder assets: Load("A/b") reads Resources/A/b.prefab beside the program. Each line
    /// is a child path, optionally followed by component type names ("Weapon/Body MeshFilter").
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            if (!loaded.TryGetValue(path, out asset))
            {
                asset = Read(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".prefab"));
                if (asset != null)
                {
                    loaded[path] = asset;
                }
            }
            return asset;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var path in loaded.Where(p => p.Value == assetToUnload).Select(p => p.Key).ToArray())
            {
                loaded.Remove(path);
            }
        }

        public static void UnloadUnusedAssets()
        {
            loaded.Clear();
        }

        internal static GameObject Read(string file)
        {
            if (!File.Exists(file))
            {
                return null;
            }
            var root = new GameObject(Path.GetFileNameWithoutExtension(file)) { isAsset = true };
            foreach (var line in File.ReadAllLines(file))
            {
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var node = root.transform;
                foreach (var childName in words.Take(1).SelectMany(p => p.Split('/')))
                {
                    var child = node.Find(childName);
                    if (child == null)
                    {
                        child = new GameObject(childName) { isAsset = true }.transform;
                        child.parent = node;
                    }
                    node = child;
                }
                foreach (var typeName in words.Skip(1))
                {
                    node.gameObject.AddComponent(typeof(Resources).Assembly.GetTypes().First(t => t.Name == typeName));
                }
            }
            return root;
        }
    }

    /// <summary>
    /// A bundle file in the placeholder format; Load(name) gives its top-level child of that name.
    /// </summary>
    public class AssetBundle : Object
    {
        private GameObject content;

        public static AssetBundle CreateFromFile(string path)
        {
            var content = Resources.Read(path);
            return content == null ? null : new AssetBundle { content = content, name = content.name };
        }

        public Object Load(string name)
        {
            var child = content.transform.Find(name);
            return child == null ? null : child.gameObject;
        }
    }

    /// <summary>
    /// The device keyboard: the text typed is the next line on standard input.
    /// </summary>
    public class TouchScreenKeyboard
    {
        public string text { get; private set; }

        public bool done { get; private set; }

        public static TouchScreenKeyboard Open(string text)
        {
            return new TouchScreenKeyboard { text = Console.ReadLine() ?? text, done = true };
        }
    }
}
