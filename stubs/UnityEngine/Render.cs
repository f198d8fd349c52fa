// Stand-in for Unity's cameras (orthographic mapping between world and screen pixels), physics
// (ray against BoxColliders), layers, and the rendering types that only keep what is set on them:
// Material, Shader, Renderer, MeshRenderer, MeshFilter, Mesh, LineRenderer, MaterialPropertyBlock.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Depth = 3 }

    /// <summary>
    /// Every camera maps orthographically here and Render draws nothing; a Unity camera is
    /// perspective by default, and its Render draws the camera's view.
    /// </summary>
    public class Camera : Behaviour
    {
        // Every camera maps orthographically.
        public float orthographicSize = 5, nearClipPlane = 0.3f;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        // The camera fills the screen.
        public float aspect => (float)Screen.width / Screen.height;
        public void Render() { }

        // View space ignores the camera's scale, as Unity's view matrix does.
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((v.x / (orthographicSize * aspect) + 1) / 2 * Screen.width,
                (v.y / orthographicSize + 1) / 2 * Screen.height, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var v = new Vector3((s.x / Screen.width * 2 - 1) * orthographicSize * aspect,
                (s.y / Screen.height * 2 - 1) * orthographicSize, s.z);
            return transform.position + transform.rotation * v;
        }
        public Ray ScreenPointToRay(Vector3 s) =>
            new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.rotation * new Vector3(0, 0, 1));
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;

        // Slab test in the box's own frame; the distance is along the (normalized) world direction.
        internal bool Hit(Vector3 origin, Vector3 dir, float maxDist, out float dist)
        {
            dist = 0;
            Transform t = transform;
            Quaternion inv = Quaternion.Inverse(t.rotation);
            Vector3 o = inv * (origin - t.TransformPoint(center)), d = inv * dir;
            Vector3 e = Vector3.Scale(size, t.lossyScale) * 0.5f;
            float tmin = 0, tmax = maxDist;
            for (int i = 0; i < 3; i++)
            {
                float ei = Math.Abs(e[i]);
                if (Math.Abs(d[i]) < 1e-8f) { if (o[i] < -ei || o[i] > ei) return false; continue; }
                float a = (-ei - o[i]) / d[i], b = (ei - o[i]) / d[i];
                if (a > b) { float x = a; a = b; b = x; }
                tmin = Math.Max(tmin, a); tmax = Math.Min(tmax, b);
                if (tmin > tmax) return false;
            }
            dist = tmin;
            return true;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    /// <summary>
    /// Only BoxColliders are tested here, while Unity's Raycast also hits sphere, capsule and mesh
    /// colliders.
    /// </summary>
    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);

        // The nearest hit (the first made object on a tie); layer "Ignore Raycast" is skipped.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance)
        {
            hit = default;
            bool any = false;
            Vector3 dir = direction.normalized;
            foreach (var go in Engine.objects)
            {
                if (!go.activeInHierarchy || (DefaultRaycastLayers & (1 << go.layer)) == 0) continue;
                foreach (var c in go.comps)
                    if (c is BoxCollider b && b.enabled && !b.destroyed && b.Hit(origin, dir, distance, out float d) && (!any || d < hit.distance))
                    { hit = new RaycastHit { collider = b, distance = d }; any = true; }
            }
            return any;
        }
    }

    public static class LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        public static int NameToLayer(string name)
        {
            int i = Array.IndexOf(builtIn, name);
            if (i >= 0) return i;
            i = Host.layers.IndexOf(name);
            return i >= 0 ? 8 + i : -1;
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
        /// <summary>
        /// Any name gives a shader here, made on first request and kept, while Unity's Shader.Find
        /// returns null for a name it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!known.TryGetValue(name, out var s)) known[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        internal Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        /// <summary>
        /// Only the shader and name are copied, while Unity's copy constructor also copies the
        /// source material's properties.
        /// </summary>
        public Material(Material source) { shader = source.shader; name = source.name; }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public void Clear() => values.Clear();
        public void AddColor(string prop, Color c) => values[prop] = c;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        [NonSerialized] bool ownMaterial;
        [NonSerialized] internal MaterialPropertyBlock block;

        // Reading material gives this renderer its own copy of the shared one, once.
        public Material material
        {
            get
            {
                if (sharedMaterial != null && !ownMaterial) { sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" }; ownMaterial = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = false; }
        }
        public void SetPropertyBlock(MaterialPropertyBlock b)
        {
            block = new MaterialPropertyBlock();
            if (b != null) foreach (var kv in b.values) block.values[kv.Key] = kv.Value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
        /// <summary>
        /// Does nothing here, and Mesh keeps no bounds, while Unity recomputes the bounds from the
        /// vertices.
        /// </summary>
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        internal Mesh sharedMesh;
        [NonSerialized] bool ownMesh;
        public Mesh mesh
        {
            get
            {
                if (!ownMesh) { sharedMesh = sharedMesh == null ? new Mesh() : (Mesh)Object.Instantiate(sharedMesh); ownMesh = true; }
                return sharedMesh;
            }
        }
    }

    public class LineRenderer : Renderer
    {
        internal Vector3[] positions = new Vector3[0];
        internal float startWidth, endWidth;
        internal Color startColor = Color.white, endColor = Color.white;
        public void SetVertexCount(int n) => Array.Resize(ref positions, n);
        public void SetPosition(int i, Vector3 p) => positions[i] = p;
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public static class Animator
    {
        // A stable hash of the name (CRC-32).
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
            }
            return (int)~crc;
        }
    }
}
