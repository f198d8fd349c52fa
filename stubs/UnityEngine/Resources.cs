// Stand-in for Unity's assets and storage: Resources (files under ProjectRoot/Resources and the
// player's prefabs), TextAsset, Texture2D, AudioClip, AudioSource, WWW (file: URLs only) and
// PlayerPrefs (a plain text file at Host.PrefsPath).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.Name;
            if (cache.TryGetValue(key, out var hit) && hit) return hit;
            Object o = null;
            if (type.IsAssignableFrom(typeof(GameObject)) && Host.prefabs.TryGetValue(path, out var build))
                o = Engine.BuildAsset(build);
            else
            {
                string baseName = Path.Combine(Host.ProjectRoot, "Resources", path);
                foreach (var ext in new[] { ".json", ".txt", ".bytes", ".wav", ".png" })
                {
                    string f = baseName + ext;
                    if (!File.Exists(f)) continue;
                    byte[] data = File.ReadAllBytes(f);
                    Object a = ext == ".wav" ? AudioClip.FromWav(data) : ext == ".png" ? Texture2D.FromPng(data) : new TextAsset(data);
                    if (!type.IsInstanceOfType(a)) continue;
                    a.name = Path.GetFileName(path);
                    o = a;
                    break;
                }
            }
            if (o != null) cache[key] = o;
            return o;
        }

        /// <summary>
        /// The operation is done at once, while Unity's unloads in the background and finishes
        /// later.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
        public static void UnloadAsset(Object asset)
        {
            if (asset is GameObject || asset is Component)
            {
                Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
                return;
            }
            foreach (var k in new List<string>(cache.Keys)) if (cache[k] == (object)asset) cache.Remove(k);
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] data) { this.data = data; }
        public byte[] bytes => (byte[])data.Clone();
        public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // Reads the size from a PNG's header; the pixels are not kept.
        public bool LoadImage(byte[] data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            // Only PNG data is taken here, while Unity's LoadImage also decodes JPG.
            if (data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = BigEndian(data, 16); height = BigEndian(data, 20);
            return true;
        }
        static int BigEndian(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
        internal static Texture2D FromPng(byte[] data) { var t = new Texture2D(2, 2); t.LoadImage(data); return t; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        // Length from the RIFF header: data size / (rate * channels * bytes per sample).
        internal static AudioClip FromWav(byte[] d)
        {
            var c = new AudioClip();
            int channels = 0, frequency = 0, bits = 16;
            for (int i = 12; i + 8 <= d.Length;)
            {
                string id = Encoding.ASCII.GetString(d, i, 4);
                int size = BitConverter.ToInt32(d, i + 4);
                if (id == "fmt ") { channels = BitConverter.ToInt16(d, i + 10); frequency = BitConverter.ToInt32(d, i + 12); bits = BitConverter.ToInt16(d, i + 22); }
                else if (id == "data")
                {
                    size = Math.Min(size, d.Length - i - 8);
                    int frame = Math.Max(1, channels * bits / 8);
                    c.length = frequency > 0 ? (float)(size / frame) / frequency : 0;
                    break;
                }
                i += 8 + size + (size & 1);
            }
            return c;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public bool loop;
        public int priority = 128;
        [NonSerialized] bool playing;
        [NonSerialized] double endTime, oneShotEnd;

        static double Len(AudioClip c, float pitch) => c.length / Math.Max(0.01, Math.Abs(pitch));
        public bool isPlaying =>
            (playing && clip != null && (loop || Time.time < endTime)) || Time.time < oneShotEnd;
        // What is heard goes to the log, as "[sound] name".
        public void Play()
        {
            playing = clip != null;
            if (playing) { endTime = Time.time + Len(clip, pitch); Debug.Log("[sound] " + clip.name); }
        }
        public void Stop() { playing = false; oneShotEnd = 0; }
        public void PlayOneShot(AudioClip c)
        {
            if (c == null) return;
            oneShotEnd = Math.Max(oneShotEnd, Time.time + Len(c, pitch));
            Debug.Log("[sound] " + c.name);
        }
    }

    public class WWW : IDisposable
    {
        public byte[] bytes { get; }
        public string error { get; }
        /// <summary>
        /// Done at once, because the constructor reads the file before returning, while Unity's WWW
        /// loads in the background.
        /// </summary>
        public bool isDone => true;

        // Only file: URLs are read; there is no network.
        public WWW(string url)
        {
            if (!url.StartsWith("file://")) { error = "no network: " + url; return; }
            try { bytes = File.ReadAllBytes(Uri.UnescapeDataString(url.Substring(7))); }
            catch (Exception e) { error = e.Message; }
        }
        public Texture2D texture
        {
            get { var t = new Texture2D(8, 8); if (bytes != null) t.LoadImage(bytes); return t; }
        }
        public void Dispose() {}
    }

    public static class PlayerPrefs
    {
        static readonly SortedDictionary<string, int> values = new SortedDictionary<string, int>(StringComparer.Ordinal);

        // File format: one "key<TAB>i<TAB>value" line per key (the game keeps only ints), key URI-escaped.
        internal static void Load()
        {
            values.Clear();
            if (Host.PrefsPath == null || !File.Exists(Host.PrefsPath)) return;
            foreach (var line in File.ReadAllLines(Host.PrefsPath))
            {
                var p = line.Split('\t');
                if (p.Length == 3 && p[1] == "i") values[Uri.UnescapeDataString(p[0])] = int.Parse(p[2], CultureInfo.InvariantCulture);
            }
        }

        public static void Save()
        {
            if (Host.PrefsPath == null) return;
            var sb = new StringBuilder();
            foreach (var kv in values)
                sb.Append(Uri.EscapeDataString(kv.Key)).Append("\ti\t").Append(kv.Value.ToString(CultureInfo.InvariantCulture)).Append('\n');
            File.WriteAllText(Host.PrefsPath, sb.ToString());
        }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static int GetInt(string key, int def = 0) => values.TryGetValue(key, out var v) ? v : def;
        public static void SetInt(string key, int value) => values[key] = value;
    }
}
