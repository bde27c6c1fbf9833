// Stand-in for the Unity engine's player loop and editor: the part that a host program (example/ or
// a test) drives in place of the engine. It keeps the live objects, runs frames in Unity's order
// (scene loads, Start, Update, coroutines, LateUpdate, destruction, end of frame), with the
// scripts' Start, Update and LateUpdate in the project's script execution order, and plays the
// inspector's part: building objects whose serialized fields are set before they wake, and
// registering the scenes and assets that the engine would load.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>Seconds that one frame lasts when a frame is run without its own length.</summary>
        private const float FrameSeconds = 1f / 30f;

        /// <summary>Everything that Debug.LogError and Debug.LogException wrote since the last reset.</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Raised by Reset, so that the other stand-ins can forget their state too.</summary>
        public static event Action Resetting;

        /// <summary>First in a frame: where the input stand-in takes in what the host did since the last frame.</summary>
        internal static event Action InputUpdating;
        /// <summary>Where the scene, request and asset stand-ins advance their operations, before Start and Update.</summary>
        internal static event Action FrameStarting;
        /// <summary>Where the camera stand-in renders, after LateUpdate.</summary>
        internal static event Action Rendering;

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> scriptableObjects = new List<ScriptableObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();

        /// <summary>
        /// The project's Script Execution Order settings, which the host sets: scripts of a type with
        /// a lower order get their Start, Update and LateUpdate before the others (0 when unset).
        /// </summary>
        public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

        internal static int buildDepth;
        private static readonly List<GameObject> builtObjects = new List<GameObject>();

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame(float seconds = -1f)
        {
            float delta = seconds >= 0f ? seconds : FrameSeconds;
            Time.frameCount++;
            Time.deltaTime = delta;
            Time.unscaledDeltaTime = delta;
            Time.time += delta;

            InputUpdating?.Invoke();
            ProcessDestroyQueue();
            FrameStarting?.Invoke();
            RunPendingStarts();
            foreach (var behaviour in InExecutionOrder())
                if (behaviour.Started && behaviour.IsRunning) behaviour.Invoke(LifecycleMethod.Update);
            Coroutines.Run(endOfFrame: false);
            foreach (var behaviour in InExecutionOrder())
                if (behaviour.Started && behaviour.IsRunning) behaviour.Invoke(LifecycleMethod.LateUpdate);
            ProcessDestroyQueue();
            Rendering?.Invoke();
            Coroutines.Run(endOfFrame: true);
            ProcessDestroyQueue();
        }

        public static void RunFrames(int count, float seconds = -1f)
        {
            for (int i = 0; i < count; i++) Frame(seconds);
        }

        /// <summary>Runs frames until the condition holds; false if it still does not after maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 600, float seconds = -1f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame(seconds);
            }
            return condition();
        }

        /// <summary>Runs frames until the given time has passed.</summary>
        public static void RunSeconds(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 0.0001f) Frame();
        }

        /// <summary>
        /// Creates objects the way the engine loads them from a scene or prefab: the build sets their
        /// fields, and only then do they wake (Awake, OnEnable), in creation order.
        /// </summary>
        public static void Build(Action build)
        {
            buildDepth++;
            try { build(); }
            finally { buildDepth--; }
            if (buildDepth == 0) WakeBuiltObjects();
        }

        /// <summary>Makes a prefab: an asset object that is never live and serves only to be instantiated.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build = null)
        {
            var prefab = new GameObject(name, asset: true);
            build?.Invoke(prefab);
            return prefab;
        }

        /// <summary>Sets a field as the inspector does, whether public, protected or private.</summary>
        public static T Set<T>(T target, string field, object value)
        {
            FindField(target.GetType(), field).SetValue(target, value);
            return target;
        }

        /// <summary>Reads a field as the inspector shows it.</summary>
        public static object Get(object target, string field) => FindField(target.GetType(), field).GetValue(target);

        internal static FieldInfo FindField(Type type, string field)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var info = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (info != null) return info;
            }
            throw new MissingFieldException(type.Name, field);
        }

        /// <summary>Destroys every object and forgets scenes, time, input and registrations.</summary>
        public static void Reset()
        {
            foreach (var go in gameObjects.ToArray())
                if (!go.IsDestroyed && go.transform.parent == null) Object.DestroyImmediate(go);
            foreach (var so in scriptableObjects.ToArray()) Object.DestroyImmediate(so);
            gameObjects.Clear();
            behaviours.Clear();
            scriptableObjects.Clear();
            pendingDestroy.Clear();
            builtObjects.Clear();
            buildDepth = 0;
            Coroutines.Clear();
            Time.Reset();
            Errors.Clear();
            ExecutionOrder.Clear();
            Resetting?.Invoke();
        }

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
            if (buildDepth > 0) builtObjects.Add(go);
        }

        internal static bool Building => buildDepth > 0;

        internal static void WakeBuiltObjects()
        {
            var built = builtObjects.ToArray();
            builtObjects.Clear();
            foreach (var go in built)
                if (!go.IsDestroyed && go.activeInHierarchy) go.WakeOwnComponents();
        }

        private static void RunPendingStarts()
        {
            // Start may create objects whose Start also runs before the first Update.
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (var behaviour in InExecutionOrder())
                {
                    if (behaviour.Started || !behaviour.IsRunning) continue;
                    behaviour.Started = true;
                    any = true;
                    behaviour.Invoke(LifecycleMethod.Start);
                }
                if (!any) break;
            }
        }

        private static MonoBehaviour[] InExecutionOrder()
            => behaviours.OrderBy(b => ExecutionOrder.TryGetValue(b.GetType(), out var order) ? order : 0).ToArray();

        internal static void ProcessDestroyQueue()
        {
            while (pendingDestroy.Count > 0)
            {
                var items = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var item in items)
                    if (!item.IsDestroyed) Object.DestroyImmediate(item);
            }
        }
    }
}
