// Stand-in for UnityEngine.SceneManagement and AsyncOperation. Scenes are not files here: the host
// registers one builder per scene name (SceneManager.RegisterScene), and loading a scene runs its
// builder, so that what it makes belongs to that scene and wakes after it is built. Loads complete
// over later frames with Unity's rules: progress stops at 0.9 while allowSceneActivation is false,
// and isDone turns true once the scene is active; unloading destroys what the scene holds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    internal sealed class SceneRecord
    {
        public string Name;
    }

    public struct Scene
    {
        internal readonly SceneRecord Record;

        internal Scene(SceneRecord record) => Record = record;

        public string name => Record?.Name;
        public bool IsValid() => Record != null;

        public GameObject[] GetRootGameObjects()
        {
            var record = Record;
            return Host.gameObjects.Where(g => !g.IsDestroyed && g.SceneRecord == record && g.transform.parent == null).ToArray();
        }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<SceneRecord> loaded = new List<SceneRecord>();
        private static readonly List<(AsyncOperation op, Action step)> operations = new List<(AsyncOperation, Action)>();
        private static SceneRecord building;
        private static SceneRecord first;
        internal static readonly SceneRecord DontDestroyOnLoadScene = new SceneRecord { Name = "DontDestroyOnLoad" };

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager()
        {
            Host.FrameStarting += ProcessOperations;
            Host.Resetting += () =>
            {
                builders.Clear();
                loaded.Clear();
                operations.Clear();
                building = null;
                first = null;
                sceneLoaded = null;
            };
        }

        /// <summary>The host's part: what loading the scene of this name makes.</summary>
        public static void RegisterScene(string sceneName, Action build) => builders[sceneName] = build;

        /// <summary>The scene that objects made outside a scene load belong to: the first scene, made by the host.</summary>
        internal static SceneRecord RecordForNewObjects
        {
            get
            {
                if (building != null) return building;
                if (first == null || !loaded.Contains(first))
                {
                    first = new SceneRecord { Name = "Main" };
                    loaded.Insert(0, first);
                }
                return first;
            }
        }

        public static int sceneCount => loaded.Count;

        public static Scene GetSceneAt(int index) => new Scene(loaded[index]);

        public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(s => s.Name == name));

        /// <summary>
        /// LoadScene runs the same two-step operation, so the scene is built at the second frame
        /// start after the call, whereas Unity's LoadScene finishes the load during the next frame.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!builders.TryGetValue(sceneName, out var build))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            bool reachedActivation = false;
            operations.Add((op, () =>
            {
                if (!reachedActivation)
                {
                    reachedActivation = true;
                    op.progress = 0.9f;
                    return;
                }
                if (!op.allowSceneActivation) return;
                if (mode == LoadSceneMode.Single)
                    foreach (var scene in loaded.ToArray()) Unload(scene);
                var record = new SceneRecord { Name = sceneName };
                loaded.Add(record);
                var previous = building;
                building = record;
                try { Host.Build(build); }
                finally { building = previous; }
                Remove(op);
                sceneLoaded?.Invoke(new Scene(record), mode);
                op.Complete();
            }));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            // Nothing here protects the last loaded scene. Unity refuses to unload it and returns
            // null, but this stub unloads it, and the next object made outside a scene load then
            // gets a new "Main" scene.
            var record = loaded.LastOrDefault(s => s.Name == sceneName);
            if (record == null)
            {
                Debug.LogError($"Scene to unload is invalid: {sceneName}");
                return null;
            }
            var op = new AsyncOperation();
            operations.Add((op, () =>
            {
                Unload(record);
                Remove(op);
                op.Complete();
            }));
            return op;
        }

        private static void Unload(SceneRecord record)
        {
            foreach (var go in new Scene(record).GetRootGameObjects()) Object.DestroyImmediate(go);
            loaded.Remove(record);
        }

        private static void Remove(AsyncOperation op) => operations.RemoveAll(o => o.op == op);

        private static void ProcessOperations()
        {
            foreach (var (op, step) in operations.ToArray()) step();
        }
    }
}
