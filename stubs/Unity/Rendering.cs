// Stand-in for the engine's rendering objects. There is no renderer: a Camera keeps its settings
// and, each frame it is enabled, lets its scripts' OnPostRender run; Sprite and Material keep what
// they were made with.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Material(Material source) { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }

    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> cameras = new List<Camera>();

        static Camera()
        {
            Host.Rendering += RenderAll;
        }

        public static Camera main => cameras.FirstOrDefault(c => c && c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        internal override void OnRegister() => cameras.Add(this);

        internal override void OnUnregister() => cameras.Remove(this);

        private static void RenderAll()
        {
            foreach (var camera in cameras.ToArray())
                if (camera && camera.isActiveAndEnabled) camera.Render();
        }

        /// <summary>Nothing is drawn; the camera's scripts get their OnPostRender.</summary>
        public void Render()
        {
            foreach (var script in GetComponents<MonoBehaviour>())
                if (script.isActiveAndEnabled) script.Invoke(LifecycleMethod.OnPostRender);
        }
    }
}
