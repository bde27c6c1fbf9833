// Stand-in for the engine's rendering objects. There is no renderer: a Camera keeps its settings,
// maps points between world and screen with an orthographic projection, and, each frame it is
// enabled, lets its scripts' OnPostRender run (cameras in order of depth); a Sprite keeps what it
// was made with, a Material its name and the colours set on it; a SpriteRenderer knows its world
// bounds from its sprite and transform; a SortingGroup keeps its sorting settings.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(Shader shader) => name = shader != null ? shader.name : "";

        /// <summary>A copy of the source's properties.</summary>
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            foreach (var pair in source.colors) colors[pair.Key] = pair.Value;
        }

        /// <summary>Nothing is drawn, so the texture is not kept.</summary>
        public void SetTexture(string name, Texture value) { }

        public void SetColor(string name, Color value) => colors[name] = value;

        /// <summary>What was set; black for a property never set.</summary>
        public Color GetColor(string name) => colors.TryGetValue(name, out var value) ? value : new Color(0f, 0f, 0f, 0f);
    }

    public sealed class Shader : Object
    {
        private Shader() { }

        /// <summary>The shader of this name; every name is found, since no shader is compiled.</summary>
        public static Shader Find(string name) => new Shader { name = name };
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

        [SerializeField] private float m_Depth;
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private RenderTexture m_TargetTexture;

        /// <summary>Cameras with a lower depth render first.</summary>
        public float depth { get => m_Depth; set => m_Depth = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
        /// <summary>Half the height of the view, in world units.</summary>
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }

        /// <summary>The size of what the camera renders to: its target texture, or the screen.</summary>
        private int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        private int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        private float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        internal override void OnRegister() => cameras.Add(this);

        internal override void OnUnregister() => cameras.Remove(this);

        private static void RenderAll()
        {
            foreach (var camera in cameras.OrderBy(c => c.depth).ToArray())
                if (camera && camera.isActiveAndEnabled) camera.Render();
        }

        /// <summary>Nothing is drawn; the camera's scripts get their OnPostRender.</summary>
        public void Render()
        {
            foreach (var script in GetComponents<MonoBehaviour>())
                if (script.isActiveAndEnabled) script.Invoke(LifecycleMethod.OnPostRender);
        }

        /// <summary>The point in the camera's orthographic view: x and y from 0 to 1, z the distance in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = orthographicSize, halfWidth = orthographicSize * aspect;
            return new Vector3(local.x / (2f * halfWidth) + 0.5f, local.y / (2f * halfHeight) + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * pixelWidth, viewport.y * pixelHeight, viewport.z);
        }

        /// <summary>The world point under a screen pixel, z world units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographicSize, halfWidth = orthographicSize * aspect;
            var local = new Vector3(
                (position.x / pixelWidth - 0.5f) * 2f * halfWidth,
                (position.y / pixelHeight - 0.5f) * 2f * halfHeight,
                position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1 }

    public class Renderer : Component
    {
        [SerializeField] private Material m_Material;
        [SerializeField] private string m_SortingLayerName = "Default";
        [SerializeField] private int m_SortingOrder;
        private bool materialIsInstance;

        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        /// <summary>As in Unity, the first read makes this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (m_Material != null && !materialIsInstance)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    materialIsInstance = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                materialIsInstance = true;
            }
        }

        /// <summary>The material as it is, with no copy; once set, the next read of material copies it again.</summary>
        public Material sharedMaterial
        {
            get => m_Material;
            set
            {
                m_Material = value;
                materialIsInstance = false;
            }
        }

        /// <summary>The axis-aligned box around the renderer in world space.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>The box around a local rectangle's four corners, moved into world space.</summary>
        internal Bounds WorldBounds(Rect local)
        {
            var b = new Bounds(transform.TransformPoint(new Vector3(local.xMin, local.yMin)), Vector3.zero);
            b.Encapsulate(transform.TransformPoint(new Vector3(local.xMin, local.yMax)));
            b.Encapsulate(transform.TransformPoint(new Vector3(local.xMax, local.yMax)));
            b.Encapsulate(transform.TransformPoint(new Vector3(local.xMax, local.yMin)));
            return b;
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private SpriteDrawMode m_DrawMode;
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public SpriteDrawMode drawMode { get => m_DrawMode; set => m_DrawMode = value; }

        /// <summary>The drawn size in local units: the sprite's own in Simple mode, the set size in Sliced.</summary>
        public Vector2 size
        {
            get => m_DrawMode == SpriteDrawMode.Simple && m_Sprite != null ? m_Sprite.rect.size / m_Sprite.pixelsPerUnit : m_Size;
            set => m_Size = value;
        }

        /// <summary>The sprite's rectangle around its pivot, scaled, rotated and moved by the transform.</summary>
        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null) return base.bounds;
                var drawn = size;
                var rect = m_Sprite.rect;
                var pivot = new Vector2(rect.width > 0f ? m_Sprite.pivot.x / rect.width : 0.5f, rect.height > 0f ? m_Sprite.pivot.y / rect.height : 0.5f);
                return WorldBounds(new Rect(-pivot.x * drawn.x, -pivot.y * drawn.y, drawn.x, drawn.y));
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        [SerializeField] private string m_SortingLayerName = "Default";
        [SerializeField] private int m_SortingOrder;

        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
    }
}
