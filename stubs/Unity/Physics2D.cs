// Stand-in for the engine's 2D physics queries and layers: 2D colliders with world bounds,
// Physics2D.OverlapPoint over the enabled colliders of active objects, and LayerMask with the
// table of named layers. The table holds Unity's built-in layers; a host names the project's own
// with LayerMask.SetLayerName, as the project settings would.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] builtIn = new string[32];
        private static readonly string[] names = new string[32];

        [SerializeField] private int m_Mask;

        static LayerMask()
        {
            builtIn[0] = "Default";
            builtIn[1] = "TransparentFX";
            builtIn[2] = "Ignore Raycast";
            builtIn[4] = "Water";
            builtIn[5] = "UI";
            builtIn.CopyTo(names, 0);
            Host.Resetting += () => builtIn.CopyTo(names, 0);
        }

        /// <summary>The host's part: names a user layer (8 to 31), as the project's tag and layer settings do.</summary>
        public static void SetLayerName(int layer, string name) => names[layer] = name;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };

        /// <summary>The layer's index, or -1 for a name that no layer has.</summary>
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(names, layerName);
    }

    public abstract class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Offset;

        public Vector2 offset { get => m_Offset; set => m_Offset = value; }

        /// <summary>The axis-aligned box around the collider in world space.</summary>
        public abstract Bounds bounds { get; }

        internal abstract bool OverlapPoint(Vector2 point);
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Vector2 size { get => m_Size; set => m_Size = value; }

        private Vector3[] WorldCorners()
        {
            var half = m_Size * 0.5f;
            var center = offset;
            return new[]
            {
                transform.TransformPoint(new Vector3(center.x - half.x, center.y - half.y)),
                transform.TransformPoint(new Vector3(center.x - half.x, center.y + half.y)),
                transform.TransformPoint(new Vector3(center.x + half.x, center.y + half.y)),
                transform.TransformPoint(new Vector3(center.x + half.x, center.y - half.y)),
            };
        }

        public override Bounds bounds
        {
            get
            {
                var corners = WorldCorners();
                var b = new Bounds(corners[0], Vector3.zero);
                foreach (var corner in corners) b.Encapsulate(corner);
                return b;
            }
        }

        /// <summary>Inside the box as rotated and scaled by the transform, not only inside its bounds.</summary>
        internal override bool OverlapPoint(Vector2 point)
        {
            var local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            var half = m_Size * 0.5f;
            return Mathf.Abs(local.x - offset.x) <= Mathf.Abs(half.x) && Mathf.Abs(local.y - offset.y) <= Mathf.Abs(half.y);
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>The enabled collider of an active object on a layer of the mask that covers the point; the one with the lowest z if several do.</summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            IEnumerable<Collider2D> hits = Object.FindObjectsOfType<Collider2D>()
                .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapPoint(point));
            return hits.OrderBy(c => c.transform.position.z).FirstOrDefault();
        }
    }
}
