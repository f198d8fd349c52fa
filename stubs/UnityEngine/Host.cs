// Stand-in for the Unity player loop: the Host API that the player drives (scenes, prefabs,
// frames, input, log) and the engine's inner bookkeeping (lifecycle, coroutines, messages,
// destruction, Instantiate's field copy). Also Time, Debug, Screen and Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static string ProjectRoot = FindRoot();
        public static bool QuitRequested;
        public static Action<string> Log = Console.WriteLine;
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        internal static readonly List<string> layers = new List<string>();
        static readonly List<Action> posted = new List<Action>();
        static string prefsPath;

        static string FindRoot()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Resources")) || Directory.Exists(Path.Combine(d.FullName, "StreamingAssets")))
                    return d.FullName;
            return Directory.GetCurrentDirectory();
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        public static void RegisterPrefab(string path, Func<GameObject> build) => prefabs[path] = build;
        public static void RegisterLayer(string name) { if (!layers.Contains(name)) layers.Add(name); }
        public static void LoadScene(string name) => Engine.LoadNow(name, false);
        public static void Post(Action a) => posted.Add(a);
        public static void UnitySendMessage(string objectName, string method, string text) => Post(() =>
        {
            var go = GameObject.Find(objectName);
            if (go == null) Debug.LogWarning("UnitySendMessage: no object named " + objectName);
            else go.SendMessage(method, text);
        });
        public static void SetScreen(int w, int h) { Screen.width = w; Screen.height = h; }
        public static string PrefsPath { get => prefsPath; set { prefsPath = value; PlayerPrefs.Load(); } }
        public static void SetInput(Touch[] touches, Vector3 mousePos, bool mouseDown, params KeyCode[] keysDown) =>
            Input.Set(touches, mousePos, mouseDown, keysDown);
        public static void ClickGui(string text) => GUI.pending.Add(text);

        public static void RunSeconds(float s)
        {
            int n = (int)Math.Round(s * 30);
            for (int i = 0; i < n && !QuitRequested; i++) Frame();
        }

        // One frame: pending loads, posted actions, Start, Update, coroutines, OnGUI, destroy.
        public static void Frame()
        {
            Time.frameCount++;
            Input.BeginFrame();
            GUI.BeginFrame();
            foreach (var l in Engine.TakePendingLoads()) { Engine.LoadNow(l.Item1, l.Item2); l.Item3.isDone = true; }
            var acts = posted.ToArray(); posted.Clear();
            foreach (var a in acts) { try { a(); } catch (Exception e) { Engine.LogException(e); } }
            var all = Engine.behaviours.ToArray();
            foreach (var mb in all)
                if (!mb.Dead && !mb.started && mb.onEnabled) { mb.started = true; Engine.Call(mb, "Start"); }
            foreach (var mb in all) if (!mb.Dead && mb.started && mb.onEnabled) Engine.Call(mb, "Update");
            Engine.StepCoroutines();
            // OnGUI runs once per frame here, after Update and the coroutines; Unity calls it
            // several times a frame, once for each GUI event such as layout, repaint and input.
            foreach (var mb in all) if (!mb.Dead && mb.started && mb.onEnabled) Engine.Call(mb, "OnGUI");
            Engine.RunDestroys();
        }
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        /// <summary>
        /// A fixed step of 1/30 s for every frame, so time is frameCount / 30 (after 45 frames,
        /// 1.5); in Unity deltaTime is the measured length of the last frame and varies from frame
        /// to frame.
        /// </summary>
        public static float deltaTime => 1f / 30f;
        public static float time => (float)(frameCount / 30.0);
    }

    public static class Debug
    {
        /// <summary>
        /// Unity gives false in a player that is not a development build.
        /// </summary>
        public static bool isDebugBuild => true;  // a development build: TADebug logs
        public static void Log(object m) => Host.Log?.Invoke(m?.ToString() ?? "Null");
        /// <summary>
        /// Warnings and errors reach Host.Log as text with a prefix, where Unity keeps the log type
        /// beside the message and adds no such prefix.
        /// </summary>
        public static void LogWarning(object m) => Host.Log?.Invoke("Warning: " + (m?.ToString() ?? "Null"));
        public static void LogError(object m) => Host.Log?.Invoke("Error: " + (m?.ToString() ?? "Null"));
    }

    public struct Resolution { public int width, height; }

    public static class Screen
    {
        /// <summary>
        /// 1024 by 768 until Host.SetScreen changes it; Unity reports the real size of the player
        /// window or device screen.
        /// </summary>
        public static int width { get; internal set; } = 1024;
        public static int height { get; internal set; } = 768;
        /// <summary>
        /// The same as width and height here; in Unity currentResolution is the display's
        /// resolution, which can differ from the window's size in windowed mode.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height };
    }

    public enum RuntimePlatform { Android = 11 }
    public enum SystemLanguage { English = 10, Japanese = 22 }
    public enum ThreadPriority { High = 4 }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Only 0 or 1 here; Unity's progress rises step by step during a load.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
    }

    public static class Application
    {
        /// <summary>
        /// Android here whatever the host runs on; Unity reports the platform the player really
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// False here, unlike Unity, where it is true when running in the editor.
        /// </summary>
        public static bool isEditor => false;
        /// <summary>
        /// Only kept as set, since loads here run whole inside a frame; in Unity it sets the
        /// priority of background loading threads.
        /// </summary>
        public static ThreadPriority backgroundLoadingPriority { get; set; }
        public static SystemLanguage systemLanguage
        {
            get
            {
                // Read from LC_ALL, or else LANG, and only Japanese (a value beginning "ja") or
                // English can come out; Unity asks the operating system and can return many other
                // languages.
                string l = Environment.GetEnvironmentVariable("LC_ALL");
                if (string.IsNullOrEmpty(l)) l = Environment.GetEnvironmentVariable("LANG");
                return l != null && l.StartsWith("ja") ? SystemLanguage.Japanese : SystemLanguage.English;
            }
        }
        public static string streamingAssetsPath => Path.Combine(Host.ProjectRoot, "StreamingAssets");
        public static string loadedLevelName { get; internal set; } = "";
        /// <summary>
        /// The load runs whole at the start of the next Host.Frame, which then sets isDone; in
        /// Unity an async load can take many frames.
        /// </summary>
        public static AsyncOperation LoadLevelAsync(string name) => Engine.QueueLoad(name, false);
        public static AsyncOperation LoadLevelAdditiveAsync(string name) => Engine.QueueLoad(name, true);
        /// <summary>
        /// Only logged here; Unity opens the URL with the device's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url + " (no browser)");
        /// <summary>
        /// Here Quit only saves the prefs and sets Host.QuitRequested, which ends RunSeconds early;
        /// Unity closes the player, and ignores Quit in the editor.
        /// </summary>
        public static void Quit() { PlayerPrefs.Save(); Host.QuitRequested = true; }
    }

    // The engine's inner state and rules; used by the classes above.
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<GameObject> deferred = new List<GameObject>();
        static readonly List<(string, bool, AsyncOperation)> loads = new List<(string, bool, AsyncOperation)>();
        internal static int deferDepth, assetDepth;
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static void Register(GameObject go)
        {
            if (go.isAsset) return;
            objects.Add(go);
            if (deferDepth > 0) { go.pendingWake = true; deferred.Add(go); }
        }

        // Objects made during a scene build or an Instantiate wake together when it ends.
        internal static void EndDefer()
        {
            if (--deferDepth > 0) return;
            var list = deferred.ToArray(); deferred.Clear();
            foreach (var go in list)
            {
                go.pendingWake = false;
                foreach (var c in go.comps) if (!c.destroyed) Normalize(c);
            }
            foreach (var go in list) Activate(go);
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.comps.ToArray())
                if (c is MonoBehaviour mb && go.activeInHierarchy && !go.pendingWake) Wake(mb);
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (mb.Dead) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabledField && !mb.onEnabled && !mb.Dead && mb.go.activeInHierarchy) { mb.onEnabled = true; Call(mb, "OnEnable"); }
        }

        static void Sleep(MonoBehaviour mb, bool stopCoroutines)
        {
            if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
            if (stopCoroutines) foreach (var c in coroutines) if (c.owner == (object)mb) c.done = true;
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b.go == null) return;
            if (b.enabledField) { if (b.go.activeInHierarchy && !b.go.pendingWake) Wake(mb); }
            else Sleep(mb, false);
        }

        // Applies a change (SetActive, parent) and sends OnEnable/OnDisable where activity changed.
        internal static void ChangeActive(GameObject root, Action change)
        {
            var list = new List<GameObject>();
            Subtree(root.transform, list);
            var was = list.ConvertAll(g => g.activeInHierarchy);
            change();
            for (int i = 0; i < list.Count; i++)
                if (was[i] && !list[i].activeInHierarchy)
                    foreach (var c in list[i].comps.ToArray()) if (c is MonoBehaviour mb) Sleep(mb, true);
            for (int i = 0; i < list.Count; i++)
                if (!was[i] && list[i].activeInHierarchy) Activate(list[i]);
        }

        static void Subtree(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (var k in t.kids) Subtree(k, list);
        }

        // ---- reflection calls ----
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Methods(Type t, string name)
        {
            if (methodCache.TryGetValue((t, name), out var r)) return r;
            var l = new List<MethodInfo>();
            for (var b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
                foreach (var m in b.GetMethods(All))
                    if (m.Name == name && !m.IsGenericMethodDefinition && !l.Exists(x => SameSig(x, m))) l.Add(m);
            return methodCache[(t, name)] = l.ToArray();
        }
        static bool SameSig(MethodInfo a, MethodInfo b)
        {
            var pa = a.GetParameters(); var pb = b.GetParameters();
            if (pa.Length != pb.Length) return false;
            for (int i = 0; i < pa.Length; i++) if (pa[i].ParameterType != pb[i].ParameterType) return false;
            return true;
        }

        // Picks the method for a message: one taking the value when there is one, else one taking nothing.
        internal static MethodInfo FindMessage(Type t, string name, object value, bool hasArg, out object[] args)
        {
            args = null;
            var ms = Methods(t, name);
            if (hasArg)
                foreach (var m in ms)
                {
                    var ps = m.GetParameters();
                    if (ps.Length == 1 && TryConvert(value, ps[0].ParameterType, out object v)) { args = new[] { v }; return m; }
                }
            foreach (var m in ms) if (m.GetParameters().Length == 0) return m;
            return null;
        }

        // Argument conversion: as reflection widens (int to float ...), or any numeric change when loose.
        internal static bool TryConvert(object v, Type t, out object r, bool loose = false)
        {
            r = v;
            if (v == null) return !t.IsValueType;
            if (t.IsInstanceOfType(v)) return true;
            if (!(v is IConvertible) || v is string || !(t.IsPrimitive || t.IsEnum)) return false;
            if (!loose && !(Widen.TryGetValue(Type.GetTypeCode(v.GetType()), out var to) && to.Contains(Type.GetTypeCode(t)))) return false;
            try { r = t.IsEnum ? Enum.ToObject(t, v) : Convert.ChangeType(v, t); return true; } catch (Exception) { return false; }
        }
        static readonly Dictionary<TypeCode, TypeCode[]> Widen = new Dictionary<TypeCode, TypeCode[]>
        {
            [TypeCode.Byte] = new[] { TypeCode.Int16, TypeCode.Int32, TypeCode.Int64, TypeCode.Single, TypeCode.Double },
            [TypeCode.Int16] = new[] { TypeCode.Int32, TypeCode.Int64, TypeCode.Single, TypeCode.Double },
            [TypeCode.Int32] = new[] { TypeCode.Int64, TypeCode.Single, TypeCode.Double },
            [TypeCode.Int64] = new[] { TypeCode.Single, TypeCode.Double },
            [TypeCode.Single] = new[] { TypeCode.Double },
        };

        static readonly Dictionary<(Type, string), MethodInfo> callCache = new Dictionary<(Type, string), MethodInfo>();

        internal static void Call(MonoBehaviour mb, string name)
        {
            var key = (mb.GetType(), name);
            if (!callCache.TryGetValue(key, out var m)) callCache[key] = m = FindMessage(key.Item1, name, null, false, out _);
            if (m == null) return;
            try
            {
                object r = m.Invoke(mb, null);
                if (r is IEnumerator e && name == "Start") StartCoroutine(mb, e, null);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        // Logged as Unity does: type, message and the script's frames (not the reflection call).
        internal static void LogException(Exception e)
        {
            var frames = new List<string>();
            foreach (var line in (e.StackTrace ?? "").Split('\n'))
            {
                if (line.Contains("InvokeStub_") || line.Contains("System.Reflection.")) break;
                frames.Add(line.TrimEnd());
            }
            Debug.LogError(e.GetType().Name + ": " + e.Message + (frames.Count > 0 ? "\n" + string.Join("\n", frames) : ""));
        }

        internal static void Send(GameObject go, string name, object value, bool hasArg, SendMessageOptions o)
        {
            if (go is null || go.Dead || !go.activeInHierarchy) return;
            bool found = false;
            foreach (var c in go.comps.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.Dead) continue;
                var m = FindMessage(mb.GetType(), name, value, hasArg, out object[] args);
                if (m == null) continue;
                found = true;
                try { m.Invoke(mb, args); }
                catch (TargetInvocationException e) { LogException(e.InnerException); }
            }
            if (!found && o == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator e, string method)
        {
            if (e == null) return null;
            if (mb.Dead || !mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.go?.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, routine = e, method = method };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e) { c.done = true; LogException(e); return; }
            object y = c.routine.Current;
            // Any yielded value not matched below, null included, resumes on the next frame's
            // StepCoroutines; in Unity, WaitForEndOfFrame would resume at the end of the same
            // frame and WaitForFixedUpdate after the next physics step.
            c.readyFrame = Time.frameCount + 1;
            c.readyTime = 0;
            c.until = null;
            if (y is WaitForSeconds w) c.readyTime = Time.time + w.seconds - 1e-4;
            else if (y is Coroutine other) c.until = () => other.done;
            else if (y is AsyncOperation ao) c.until = () => ao.isDone;
            else if (y is WWW www) c.until = () => www.isDone;
        }

        internal static void StepCoroutines()
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.Dead || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                if (Time.frameCount < c.readyFrame || Time.time < c.readyTime || (c.until != null && !c.until())) continue;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- destruction and scenes ----
        internal static void RunDestroys()
        {
            var due = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var o in due) if (o) DestroyNow(o);
        }

        internal static bool IsAsset(Object o) => (o as GameObject ?? (o as Component)?.go)?.isAsset == true;

        internal static void DestroyNow(Object o)
        {
            if (IsAsset(o)) { Debug.LogError("Destroying assets is not permitted to avoid data loss."); return; }
            if (o is GameObject go)
            {
                var list = new List<GameObject>();
                Subtree(go.transform, list);
                foreach (var g in list) foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour mb) Sleep(mb, true);
                foreach (var g in list) foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                go.transform.par?.kids.Remove(go.transform);
                go.transform.par = null;
                foreach (var g in list)
                {
                    g.destroyed = true;
                    foreach (var c in g.comps) { c.destroyed = true; if (c is MonoBehaviour mb) behaviours.Remove(mb); }
                    objects.Remove(g);
                }
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb) { Sleep(mb, true); if (mb.awoken) Call(mb, "OnDestroy"); behaviours.Remove(mb); }
                c.destroyed = true;
                c.go.comps.Remove(c);
            }
            else if (!(o is Transform)) o.destroyed = true;
        }

        internal static AsyncOperation QueueLoad(string name, bool additive)
        {
            if (!Host.scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var ao = new AsyncOperation();
            loads.Add((name, additive, ao));
            return ao;
        }

        internal static List<(string, bool, AsyncOperation)> TakePendingLoads()
        {
            var l = new List<(string, bool, AsyncOperation)>(loads);
            loads.Clear();
            return l;
        }

        internal static void LoadNow(string name, bool additive)
        {
            if (!Host.scenes.TryGetValue(name, out var build)) { Debug.LogError("Unknown scene " + name); return; }
            if (!additive)
            {
                foreach (var go in objects.ToArray())
                    if (!go.Dead && go.transform.par == null && !go.keep) DestroyNow(go);
                Application.loadedLevelName = name;
            }
            deferDepth++;
            try { build(); }
            finally { EndDefer(); }
        }

        // Prefab assets live outside the scene: no lifecycle, not found, not unloaded.
        internal static GameObject BuildAsset(Func<GameObject> build)
        {
            assetDepth++;
            try { return build(); }
            finally { assetDepth--; }
        }

        // ---- serialized fields (Instantiate's copy; scene load) ----
        static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(All))
                    if (!f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false))) yield return f;
            }
        }

        internal static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).enabledField = sb.enabledField;
            foreach (var f in Serialized(src.GetType()))
                if (CopyValue(f.GetValue(src), f.FieldType, map, 0, out object v)) f.SetValue(dst, v);
        }

        // As Unity's deserializer does for scene and instantiated objects: no null strings, arrays,
        // lists or serializable classes in a script's serialized fields.
        static void Normalize(Component c)
        {
            if (c.GetType().Assembly == typeof(Object).Assembly) return;
            foreach (var f in Serialized(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(c, "");
                else if (t.IsArray && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType())) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsSerializable(t) && !typeof(Object).IsAssignableFrom(t)) f.SetValue(c, New(t));
            }
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsValueType) return !IsBcl(t);
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            return !IsBcl(t) && !t.IsGenericType && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static bool IsBcl(Type t) => t.Assembly == typeof(object).Assembly || t.Assembly.GetName().Name.StartsWith("System");

        // Copies a value as Unity's serializer would; false for what it does not serialize.
        static bool CopyValue(object v, Type t, Dictionary<object, object> map, int depth, out object r)
        {
            r = v;
            if (!IsSerializable(t) || depth > 7) return false;
            if (v == null || t.IsValueType || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (map.TryGetValue(v, out var n)) r = n;
                return true;
            }
            if (t.IsArray)
            {
                var a = (Array)v; var et = t.GetElementType();
                var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) { CopyValue(a.GetValue(i), et, map, depth + 1, out object e); na.SetValue(e, i); }
                r = na; return true;
            }
            if (v is IList list)
            {
                var et = t.GetGenericArguments()[0];
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in list) { CopyValue(x, et, map, depth + 1, out object e); nl.Add(e); }
                r = nl; return true;
            }
            object copy = New(t);
            for (var b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (var f in b.GetFields(All))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && CopyValue(f.GetValue(v), f.FieldType, map, depth + 1, out object fv)) f.SetValue(copy, fv);
            r = copy; return true;
        }
    }
}
