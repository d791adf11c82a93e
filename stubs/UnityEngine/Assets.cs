// Stand-in for the Unity engine: assets (Resources, TextAsset, textures, sprites, shaders, materials, audio clips),
// PlayerPrefs, LayerMask and ScreenCapture.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>Loads assets from a folder (default: Resources beside the running assembly); art comes as blank placeholders.</summary>
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>The folder that stands for Assets/Resources; the host may set it.</summary>
        public static string root { get; set; }

        internal static void Reset()
        {
            // Load reads plain files under this folder in this stub, whereas Unity loads assets
            // built from the project's Resources folders.
            root = Path.Combine(AppContext.BaseDirectory, "Resources");
            cache.Clear();
            prefabs.Clear();
        }

        /// <summary>Host: makes a GameObject the prefab loaded at path; it leaves the scene and becomes an asset.</summary>
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            if (prefab.activeInHierarchy)
            {
                prefab.Deactivate();
            }
            if (prefab.transform.m_Parent == null)
            {
                Host.RemoveRoot(prefab.transform);
            }
            prefab.m_IsAsset = true;
            prefabs[path] = prefab;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (cache.TryGetValue((path, systemTypeInstance), out Object cached) && cached)
            {
                return cached;
            }
            string file = FindFile(path, systemTypeInstance == typeof(TextAsset));
            Object asset = null;
            if (prefabs.TryGetValue(path, out GameObject prefab))
            {
                asset = systemTypeInstance.IsInstanceOfType(prefab) ? prefab : null;
            }
            else if (file != null)
            {
                asset = Make(file, systemTypeInstance);
            }
            if (asset != null)
            {
                cache[(path, systemTypeInstance)] = asset;
            }
            return asset;
        }

        static string FindFile(string path, bool textOnly)
        {
            string full = Path.Combine(root, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string ext in new[] { ".xml", ".txt", ".bytes", ".json", ".csv" })
            {
                if (File.Exists(full + ext))
                {
                    return full + ext;
                }
            }
            if (textOnly)
            {
                return null;
            }
            string[] any = Directory.GetFiles(dir, Path.GetFileName(full) + ".*");
            Array.Sort(any, StringComparer.Ordinal);
            foreach (string f in any)
            {
                if (!f.EndsWith(".meta"))
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>The asset of the asked type made from a file; an untyped load gives the kind the extension implies.</summary>
        static Object Make(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (type == typeof(Object))
            {
                type = ext == ".xml" || ext == ".txt" || ext == ".bytes" || ext == ".json" || ext == ".csv" ? typeof(TextAsset)
                    : ext == ".prefab" || ext == ".fbx" || ext == ".obj" ? typeof(GameObject)
                    : ext == ".mat" ? typeof(Material)
                    : ext == ".shader" ? typeof(Shader)
                    : ext == ".wav" || ext == ".mp3" || ext == ".ogg" ? typeof(AudioClip)
                    : ext == ".ttf" || ext == ".otf" ? Type.GetType("UnityEngine.Font")
                    : typeof(Texture2D);
            }
            if (type == null || type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
            {
                return null;
            }
            string name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            if (type == typeof(TextAsset))
            {
                asset = new TextAsset(File.ReadAllBytes(file));
            }
            else if (type == typeof(GameObject))
            {
                // A .prefab, .fbx or .obj file gives an empty GameObject named after the file in
                // this stub, whereas Unity loads the prefab's or model's contents. Only prefabs
                // given to RegisterPrefab carry content.
                GameObject go = new GameObject(name, false, false);
                go.m_IsAsset = true;
                asset = go;
            }
            else if (type == typeof(Sprite) || type == typeof(Texture2D))
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(File.ReadAllBytes(file));
                tex.name = name;
                asset = type == typeof(Texture2D) ? (Object)tex : Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Material))
            {
                // A .mat file's contents are ignored here: the material always gets a Standard
                // shader and the default colour. Unity loads the saved material instead.
                asset = new Material(Shader.Find("Standard"));
            }
            else
            {
                asset = (Object)Activator.CreateInstance(type, true);
            }
            asset.name = name;
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T)))
            {
                list.Add((T)o);
            }
            return list.ToArray();
        }

        /// <summary>The asset at path (as Unity gives a texture's sprites), or every asset in the folder path.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var list = new List<Object>();
            string dir = Path.Combine(root, path);
            if (Directory.Exists(dir))
            {
                var names = new SortedSet<string>(StringComparer.Ordinal);
                foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    if (!f.EndsWith(".meta"))
                    {
                        string rel = Path.GetRelativePath(root, f);
                        names.Add(Path.ChangeExtension(rel, null).Replace('\\', '/'));
                    }
                }
                foreach (string n in names)
                {
                    Object o = Load(n, systemTypeInstance);
                    if (o != null)
                    {
                        list.Add(o);
                    }
                }
            }
            else
            {
                Object o = Load(path, systemTypeInstance);
                if (o != null)
                {
                    list.Add(o);
                }
            }
            return list.ToArray();
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is loaded at once in this stub, whereas Unity loads it in the background.
            var r = new ResourceRequest(Load(path, type));
            Host.OnNextFrame(r.Complete);
            return r;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<(string, Type), Object> p in new List<KeyValuePair<(string, Type), Object>>(cache))
            {
                if (p.Value == assetToUnload)
                {
                    // Only the cache entry is dropped in this stub, whereas Unity frees the
                    // asset's memory.
                    cache.Remove(p.Key);
                }
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded in this stub, unlike Unity, which frees assets no longer
            // referenced.
            return AsyncOperation.DoneNextFrame();
        }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal ResourceRequest(Object asset)
        {
            this.asset = asset;
        }

        public Object asset { get; }
    }

    /// <summary>Text or binary data from a file.</summary>
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public override string ToString() => text;
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4
    }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width;
        [SerializeField] internal int m_Height;

        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    /// <summary>A blank texture (pixels are not decoded); LoadImage takes the size from a PNG header.</summary>
    public sealed class Texture2D : Texture
    {
        Texture2D() : this(2, 2) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = width;
            m_Height = height;
            this.format = format;
        }

        public TextureFormat format { get; private set; }

        public bool LoadImage(byte[] data)
        {
            // Only PNG data is accepted, and only its width and height are read, so the pixels
            // stay blank. Unity also decodes JPG data and loads the pixels.
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
            {
                return false;
            }
            m_Width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            m_Height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }

        /// <summary>The texture is blank, so every sample is clear.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            return Color.clear;
        }

        /// <summary>Nothing is rendered, so the texture stays blank.</summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        public void Apply() { }

        /// <summary>A valid PNG of this size with blank (black) RGB pixels.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Optimal, true))
            {
                // Every pixel is written as black RGB whatever the texture's format, since no
                // pixels are kept. Unity encodes the texture's actual pixels, with alpha for
                // formats that have it.
                var row = new byte[1 + 3 * m_Width];
                for (int y = 0; y < m_Height; y++)
                {
                    z.Write(row, 0, row.Length);
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            for (int i = 0; i < 4; i++)
            {
                ihdr[i] = (byte)(m_Width >> (24 - 8 * i));
                ihdr[4 + i] = (byte)(m_Height >> (24 - 8 * i));
            }
            ihdr[8] = 8;
            ihdr[9] = 2;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
            data.CopyTo(body, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            crc = ~crc;
            s.Write(new[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length }, 0, 4);
            s.Write(body, 0, body.Length);
            s.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }, 0, 4);
        }
    }

    /// <summary>An area of a texture.</summary>
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }
    }

    /// <summary>A shader, known by name.</summary>
    public sealed class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Any name gives a new shader in this stub, whereas Unity returns null for a shader it
            // cannot find.
            return new Shader { name = name };
        }
    }

    /// <summary>A shader with named colour, float, int, vector and texture properties.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        int m_RenderQueue = -1;

        public Material(Shader shader)
        {
            this.shader = shader;
            // Only _Color exists on a new material, so HasProperty is true just for names that
            // have been set on it. In Unity it reports whether the shader declares the property.
            properties["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_RenderQueue = source.m_RenderQueue;
            properties = new Dictionary<string, object>(source.properties);
        }

        public Shader shader { get; set; }

        public int renderQueue
        {
            // With no queue set, this reports 2000 whatever the shader, whereas Unity gives the
            // shader's own queue.
            get { return m_RenderQueue >= 0 ? m_RenderQueue : 2000; }
            set { m_RenderQueue = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public bool HasProperty(string propertyName) => properties.ContainsKey(propertyName);

        T Get<T>(string n) => properties.TryGetValue(n, out object v) && v is T t ? t : default(T);

        public Color GetColor(string propertyName) => Get<Color>(propertyName);
        public float GetFloat(string propertyName) => properties.TryGetValue(propertyName, out object v) ? Convert.ToSingle(v) : 0f;
        public int GetInt(string propertyName) => (int)GetFloat(propertyName);
        public Texture GetTexture(string propertyName) => Get<Texture>(propertyName);
        public void SetColor(string propertyName, Color value) => properties[propertyName] = value;
        public void SetTexture(string propertyName, Texture value) => properties[propertyName] = value;
    }

    /// <summary>Sound data; a placeholder clip lasts one second.</summary>
    public sealed class AudioClip : Object
    {
        public float length { get; private set; } = 1f;
    }

    /// <summary>Saved settings in a file under Application.persistentDataPath, read on first use and written on each change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        internal static void Reset()
        {
            values = null;
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    values = new Dictionary<string, string>();
                    loadedFrom = FilePath;
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                            {
                                values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                            }
                        }
                    }
                }
                return values;
            }
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");

        static void Set(string key, string value)
        {
            Values[key] = value;
            // Unity keeps changes in memory until Save is called or the application quits, while
            // this stub writes the file at once.
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, string> p in Values)
            {
                sb.Append(Escape(p.Key)).Append('\t').Append(Escape(p.Value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, value);
    }

    /// <summary>Layer names come from the host's layer registrations.</summary>
    public static class LayerMask
    {
        public static int NameToLayer(string layerName) => Host.LayerIndex(layerName);
    }

    /// <summary>Screenshots: nothing is rendered, so an empty file is written.</summary>
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            string full = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllBytes(full, new byte[0]);
        }
    }
}
