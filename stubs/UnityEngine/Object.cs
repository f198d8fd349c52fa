// Stand-in for Unity's object model: Object (null semantics, Instantiate, Destroy), GameObject,
// Component, Behaviour, MonoBehaviour (coroutines, messages) and Transform (hierarchy and math).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal Type m_Type0;
        public RequireComponent(Type t) { m_Type0 = t; }
    }

    public class Object
    {
        string objName = "";
        internal bool destroyed;
        public virtual string name { get => objName; set => objName = value; }
        internal virtual bool Dead => destroyed;
        static bool IsNull(Object o) => o is null || o.Dead;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object ob ? this == ob : o == null && Dead;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static Object Instantiate(Object original) => Clone(original, null, Quaternion.identity);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Clone(original, position, rotation);

        static Object Clone(Object original, Vector3? pos, Quaternion rot)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null)
            {
                Object copy = original is Material m ? new Material(m) : (Object)original.MemberwiseClone();
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Engine.deferDepth++;
            try
            {
                root = CopyTree(src, null, map);
                root.name = src.name + "(Clone)";
                root.transform.lp = pos ?? src.transform.position;
                root.transform.lr = pos.HasValue ? rot : src.transform.rotation;
                foreach (var kv in map)
                    if (kv.Key is Component c && !(c is Transform)) Engine.CopyFields(c, (Component)kv.Value, map);
            }
            finally { Engine.EndDefer(); }
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            dst.selfActive = src.selfActive;
            Transform st = src.transform, dt = dst.transform;
            dt.lp = st.lp; dt.lr = st.lr; dt.ls = st.ls;
            if (parent != null) { dt.par = parent; parent.kids.Add(dt); }
            map[src] = dst; map[st] = dt;
            foreach (var c in src.comps.ToArray())
                if (!(c is Transform) && !c.destroyed) map[c] = dst.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var k in st.kids.ToArray()) CopyTree(k.gameObject, dt, map);
            return dst;
        }

        // At the end of the frame.
        public static void Destroy(Object obj)
        {
            if (Engine.IsAsset(obj)) Engine.DestroyNow(obj);
            else if (!IsNull(obj)) Engine.destroyQueue.Add(obj);
        }
        public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }

        public static Object FindObjectOfType(Type t)
        {
            var all = FindObjectsOfType(t);
            return all.Length > 0 ? all[0] : null;
        }
        /// <summary>
        /// Only components are searched, so passing typeof(GameObject) gives an empty array here,
        /// unlike Unity, which then returns the active GameObjects.
        /// </summary>
        public static Object[] FindObjectsOfType(Type t)
        {
            var list = new List<Object>();
            foreach (var go in Engine.objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go.comps) if (t.IsInstanceOfType(c) && !c.Dead) list.Add(c);
            return list.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool selfActive = true, isAsset, keep, pendingWake;
        /// <summary>
        /// Any int is kept here, unlike Unity, which accepts only layers 0 to 31.
        /// </summary>
        public int layer;
        /// <summary>
        /// Any string can be assigned here, unlike Unity, which throws for a tag that is not
        /// defined in the tag manager.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            isAsset = Engine.assetDepth > 0;
            transform = (Transform)Attach(new Transform());
            Engine.Register(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal Component Attach(Component c)
        {
            c.go = this;
            comps.Add(c);
            if (c is MonoBehaviour mb && !isAsset) Engine.behaviours.Add(mb);
            return c;
        }

        // Active in its own chain of parents (true for an active prefab asset too).
        internal bool ActiveChain => selfActive && (transform.par == null || transform.par.gameObject.ActiveChain);
        public bool activeSelf => selfActive;
        public bool activeInHierarchy => !isAsset && !destroyed && ActiveChain;
        public void SetActive(bool value)
        {
            if (value != selfActive) Engine.ChangeActive(this, () => selfActive = value);
        }

        public Component AddComponent(Type t)
        {
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            var c = Attach((Component)Activator.CreateInstance(t, true));
            if (c is MonoBehaviour mb && !pendingWake && activeInHierarchy) Engine.Wake(mb);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component GetComponent(Type t)
        {
            foreach (var c in comps) if (t.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T GetComponent<T>() { foreach (var c in comps) if (c is T t && !c.destroyed) return t; return default; }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in comps) if (c is T t && !c.destroyed) l.Add(t);
            return l.ToArray();
        }
        public T GetComponentInChildren<T>()
        {
            var a = GetComponentsInChildren<T>();
            return a.Length > 0 ? a[0] : default;
        }
        // Active objects only, depth first, as in Unity 4.
        public T[] GetComponentsInChildren<T>()
        {
            var l = new List<T>();
            Collect(transform, l);
            return l.ToArray();
        }
        static void Collect<T>(Transform t, List<T> l)
        {
            if (!t.gameObject.ActiveChain) return;
            foreach (var c in t.gameObject.comps) if (c is T x && !c.destroyed) l.Add(x);
            foreach (var k in t.kids.ToArray()) Collect(k, l);
        }

        public void SendMessage(string method, object value) => Engine.Send(this, method, value, true, SendMessageOptions.RequireReceiver);
        public void SendMessage(string method, SendMessageOptions o) => Engine.Send(this, method, null, false, o);
        public void SendMessage(string method, object value, SendMessageOptions o) => Engine.Send(this, method, value, true, o);

        public Collider collider => GetComponent<Collider>();
        public Camera camera => GetComponent<Camera>();

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var go in Engine.objects)
                    if (go.transform.par == null && go.name == parts[0] && go.activeInHierarchy)
                    {
                        var t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            foreach (var go in Engine.objects) if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        /// <summary>
        /// A tag that is not defined just gives an empty array here, unlike Unity, which throws for
        /// it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.objects.FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        internal override bool Dead => destroyed || go is null || go.destroyed;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
        public Camera camera => go.camera;
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled
        {
            get => enabledField;
            set { if (value != enabledField) { enabledField = value; Engine.EnabledChanged(this); } }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // A running coroutine: its owner, its iterator and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal bool done;
        internal int readyFrame;
        internal double readyTime;
        internal Func<bool> until;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string method) => StartCoroutine(method, null, false);
        public Coroutine StartCoroutine(string method, object value) => StartCoroutine(method, value, true);
        Coroutine StartCoroutine(string method, object value, bool hasArg)
        {
            var m = Engine.FindMessage(GetType(), method, value, hasArg, out object[] args);
            if (m == null) { Debug.LogError("Coroutine '" + method + "' couldn't be started!"); return null; }
            object r;
            try { r = m.Invoke(this, args); }
            catch (TargetInvocationException e) { Engine.LogException(e.InnerException); return null; }
            return r is IEnumerator e2 ? Engine.StartCoroutine(this, e2, method) : null;
        }
        public void StopCoroutine(string method)
        {
            foreach (var c in Engine.coroutines) if (c.owner == (object)this && c.method == method) c.done = true;
        }
        public static void print(object message) => Debug.Log(message);
    }

    public sealed class Transform : Component
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform par;
        internal readonly List<Transform> kids = new List<Transform>();

        public Vector3 localPosition { get => lp; set => lp = value; }
        /// <summary>
        /// Write-only in this stub, unlike Unity, where localRotation can also be read, so code
        /// that reads it does not compile against this stub.
        /// </summary>
        public Quaternion localRotation { set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => par == null ? lp : par.TransformPoint(lp);
            set => lp = par == null ? value : par.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => par == null ? lr : par.rotation * lr;
            set => lr = par == null ? value : Quaternion.Inverse(par.rotation) * value;
        }
        public Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);

        public Vector3 TransformPoint(Vector3 p)
        {
            p = lr * Vector3.Scale(ls, p) + lp;
            return par == null ? p : par.TransformPoint(p);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (par != null) p = par.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(lr) * (p - lp), ls);
        }
        // Per axis; a zero scale gives 0.
        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z));
        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        // Unity 4: assigning parent keeps the world position, rotation and scale.
        public Transform parent
        {
            get => par;
            set
            {
                if (ReferenceEquals(value, par)) return;
                for (var t = value; t != null; t = t.par)
                    if (t == (object)this) { Debug.LogError("Cannot make an object a child of itself."); return; }
                Vector3 wp = position, ws = lossyScale;
                Quaternion wr = rotation;
                Engine.ChangeActive(gameObject, () =>
                {
                    par?.kids.Remove(this);
                    par = value;
                    par?.kids.Add(this);
                    position = wp; rotation = wr;
                    ls = par == null ? ws : Div(ws, par.lossyScale);
                });
            }
        }
        public Transform root => par == null ? this : par.root;
        public int childCount => kids.Count;
        public Transform GetChild(int i) => kids[i];
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var k in t.kids) if (k.name == part && !k.Dead) { next = k; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string name) => Find(name);
    }
}
