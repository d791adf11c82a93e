// Stand-in for the Unity engine: renderers, cameras, lights, canvases, colliders and ray casts (no drawing).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Draws nothing; keeps enabled, materials (instanced on first access, as in Unity) and world bounds.</summary>
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [SerializeField] Bounds m_LocalBounds = new Bounds(Vector3.zero, Vector3.one);
        bool[] instanced = new bool[0];

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>The world axis-aligned box around the mesh's local box (a unit box) placed by the transform.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 c = m_LocalBounds.center, e = m_LocalBounds.extents;
                Vector3 first = transform.TransformPoint(c - e);
                var b = new Bounds(first, Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
                }
                return b;
            }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                if (m_Materials.Length == 0)
                {
                    m_Materials = new Material[1];
                }
                m_Materials[0] = value;
                Instanced()[0] = false;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set
            {
                m_Materials = (Material[])value.Clone();
                instanced = new bool[m_Materials.Length];
            }
        }

        public Material material
        {
            get { return m_Materials.Length > 0 ? Instance(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        bool[] Instanced()
        {
            if (instanced.Length != m_Materials.Length)
            {
                System.Array.Resize(ref instanced, m_Materials.Length);
            }
            return instanced;
        }

        Material Instance(int i)
        {
            if (!Instanced()[i] && m_Materials[i] != null)
            {
                m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                instanced[i] = true;
            }
            return m_Materials[i];
        }
    }

    public class MeshRenderer : Renderer { }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// The body is empty, so no meshes are combined. Unity merges the static children of the
        /// root into batched meshes.
        /// </summary>
        public static void Combine(GameObject staticBatchRoot) { }
    }

    public class Light : Behaviour
    {
        [field: SerializeField] public int cullingMask { get; set; } = -1;
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; set; }
        /// <summary>
        /// Only the constructor normalizes the direction. Assigning this property stores the vector
        /// as given, whereas Unity's Ray.direction setter normalizes it.
        /// </summary>
        public Vector3 direction { get; set; }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    /// <summary>A perspective camera; projection maths from its transform, field of view and Screen.</summary>
    public class Camera : Behaviour
    {
        [field: SerializeField] public float fieldOfView { get; set; } = 60f;
        [field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
        [field: SerializeField] public float farClipPlane { get; set; } = 1000f;
        [field: SerializeField] public int cullingMask { get; set; } = -1;
        /// <summary>
        /// This is read-only and comes only from Screen, with 1 when the height is 0. Unity's
        /// Camera.aspect can also be set and follows the camera's pixel rectangle.
        /// </summary>
        public float aspect => Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;

        Vector2 HalfExtent(float z)
        {
            float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
            return new Vector2(h * aspect, h);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtent(position.z);
            var local = new Vector3((2f * position.x / Screen.width - 1f) * half.x, (2f * position.y / Screen.height - 1f) * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtent(local.z);
            return new Vector3((local.x / half.x + 1f) * 0.5f * Screen.width, (local.y / half.y + 1f) * 0.5f * Screen.height, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
            return new Ray(near, far - near);
        }
    }

    /// <summary>A UI root: a root canvas's rect is the screen divided by scaleFactor, and its scale is scaleFactor.</summary>
    public sealed class Canvas : Behaviour
    {
        [SerializeField] float m_ScaleFactor = 1f;

        public bool isRootCanvas
        {
            get
            {
                for (Transform t = transform.m_Parent; t != null; t = t.m_Parent)
                {
                    if (t.GetComponent(typeof(Canvas)) != null)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public Canvas rootCanvas
        {
            get
            {
                Canvas[] all = GetComponentsInParent<Canvas>(true);
                return all[all.Length - 1];
            }
        }

        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set
            {
                m_ScaleFactor = value;
                if (isRootCanvas)
                {
                    transform.localScale = new Vector3(value, value, value);
                    RectTransform.CheckSizes(transform);
                }
            }
        }

        /// <summary>Runs the pending layout rebuilds now.</summary>
        public static void ForceUpdateCanvases()
        {
            Host.RaiseLayoutPass();
        }
    }

    /// <summary>Alpha and interaction switches for a UI subtree.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }

    /// <summary>A box for ray casts: its Renderer's bounds, or a unit box through the transform.</summary>
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Bounds bounds => GetComponent<Renderer>() is Renderer r ? r.bounds : new Bounds(transform.position, Vector3.Scale(Vector3.one, transform.lossyScale));
    }

    public class BoxCollider : Collider { }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Vector2 textureCoord { get; internal set; }
    }

    /// <summary>Ray casts against the world bounds of the enabled colliders on active objects.</summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        /// <summary>Every hit, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (GameObject go in Host.AllGameObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c.enabled && Intersect(ray, c.bounds, out float d, out int axis) && d <= maxDistance)
                    {
                        Bounds b = c.bounds;
                        Vector3 p = ray.GetPoint(d);
                        int u = axis == 0 ? 2 : 0, v = axis == 1 ? 2 : 1;
                        // A UV is computed from the entered box face for every collider. In Unity,
                        // textureCoord is filled only for a MeshCollider and is zero for other
                        // colliders.
                        var uv = new Vector2(Mathf.InverseLerp(b.min[u], b.max[u], p[u]), Mathf.InverseLerp(b.min[v], b.max[v], p[v]));
                        hits.Add(new RaycastHit { collider = c, point = p, distance = d, textureCoord = uv });
                    }
                }
            }
            // Sorting by distance gives a fixed nearest-first order. Unity's RaycastAll does not
            // guarantee any order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        /// <summary>Slab test; gives the entry distance and the axis of the face entered.</summary>
        static bool Intersect(Ray ray, Bounds b, out float distance, out int axis)
        {
            float tMin = 0f, tMax = Mathf.Infinity;
            distance = 0f;
            axis = 0;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Mathf.Abs(d) < 1e-9f)
                {
                    if (o < b.min[i] || o > b.max[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (b.min[i] - o) / d, t2 = (b.max[i] - o) / d;
                if (t1 > t2)
                {
                    float t = t1;
                    t1 = t2;
                    t2 = t;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    axis = i;
                }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax)
                {
                    return false;
                }
            }
            // When the ray starts inside a box, tMin stays 0, so that collider counts as hit at
            // distance 0. Unity's ray casts do not detect colliders that contain the ray's origin.
            distance = tMin;
            return true;
        }
    }
}
