// Stand-in for the Unity engine: Resources loading, assets (text, textures, audio clips,
// materials), PNG writing and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>
        /// A prefab the player registered, else a file under ResourcesRoot named path plus any
        /// extension. Missing textures and clips (and anything untyped under Image/) load as blank
        /// placeholders; anything else missing is null.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject))
            {
                var prefab = EngineHost.Template(path);
                if (prefab is not null) return prefab;
                if (type == typeof(GameObject)) return null;
            }
            string kind = type == typeof(TextAsset) ? "text" : typeof(Texture).IsAssignableFrom(type) ? "image"
                : type == typeof(AudioClip) ? "audio" : type == typeof(Object) ? null : "none";
            if (kind == "none") return null;
            if (cache.TryGetValue(path + "|" + kind, out var hit) && hit) return hit;

            string name = Path.GetFileName(path), file = null, fileKind = null;
            var dir = Path.Combine(EngineHost.ResourcesRoot, Path.GetDirectoryName(path) ?? "");
            if (Directory.Exists(dir))
            {
                var files = Directory.GetFiles(dir, name + ".*");
                Array.Sort(files, StringComparer.Ordinal);
                foreach (var f in files)
                {
                    string k = KindOf(f);
                    if (k != null && (kind == null || k == kind)) { file = f; fileKind = k; break; }
                }
            }
            // Where Unity's Resources.Load returns null for a missing texture or clip, this stub
            // returns a 1x1 texture or a clip of length 1.
            Object asset;
            if (file != null)
            {
                var bytes = File.ReadAllBytes(file);
                asset = fileKind == "text" ? new TextAsset { data = bytes }
                    : fileKind == "image" ? Texture2D.FromBytes(bytes)
                    : AudioClip.FromBytes(bytes, Path.GetExtension(file));
            }
            else if (kind == "image" || kind == null && path.StartsWith("Image/")) { asset = new Texture2D(1, 1); fileKind = "image"; }
            else if (kind == "audio") { asset = new AudioClip { len = 1 }; fileKind = "audio"; }
            else return null;
            asset.objName = name;
            cache[path + "|" + kind] = cache[path + "|" + fileKind] = asset;
            return asset;
        }

        static string KindOf(string file)
        {
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".meta": return null;
                case ".png": case ".jpg": case ".jpeg": return "image";
                case ".mp3": case ".wav": case ".ogg": return "audio";
                default: return "text";
            }
        }

        /// <summary>Drops the asset from the cache; a later Load reads it again.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            // Game objects and components are skipped silently here. Unity logs an error saying
            // UnloadAsset only works on individual assets.
            if (assetToUnload is null || assetToUnload is GameObject || assetToUnload is Component) return;
            foreach (var key in new List<string>(cache.Keys))
                if (ReferenceEquals(cache[key], assetToUnload)) cache.Remove(key);
        }

        /// <summary>
        /// Empty here. Unity's version returns an AsyncOperation and frees assets that nothing
        /// references.
        /// </summary>
        public static void UnloadUnusedAssets() { }

        internal static void Forget() => cache.Clear();
    }

    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];
        public byte[] bytes => data;
        public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here. Unity's Shader.Find returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { objName = name };
    }

    public class Material : Object
    {
        public Material(Shader shader) { objName = shader?.objName ?? ""; }
        public Texture mainTexture { get; set; }
    }

    public class Texture : Object
    {
        internal int w, h;
        public virtual int width => w;
        public virtual int height => h;
    }

    public enum TextureFormat { ARGB32 = 5 }

    /// <summary>Keeps the pixels set on it; a loaded image keeps only its size (read from the header).</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            // The format and mipmap arguments are ignored, so only the size is kept.
            w = width; h = height;
        }

        internal static Texture2D FromBytes(byte[] bytes)
        {
            var t = new Texture2D(8, 8);
            t.LoadImage(bytes);
            return t;
        }

        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        public void Apply() { }

        /// <summary>Takes the size from a PNG header; false if it is not a PNG.</summary>
        public bool LoadImage(byte[] data)
        {
            int width = 0, height = 0;
            // Only a PNG header is read, so JPG bytes give false here. Unity's LoadImage decodes
            // JPG as well as PNG.
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = Png.BE(data, 16); height = Png.BE(data, 20);
            }
            if (width <= 0 || height <= 0) return false;
            w = width; h = height; pixels = null;
            return true;
        }

        /// <summary>A real PNG (RGBA) of the pixels set; transparent where none were set.</summary>
        public byte[] EncodeToPNG() => Png.Encode(w, h, pixels);
    }

    public class AudioClip : Object
    {
        internal float len;
        public float length => len;

        /// <summary>Length from the WAV header, else (MP3) the size at 128 kbps.</summary>
        internal static AudioClip FromBytes(byte[] b, string extension)
        {
            float len = b.Length * 8f / 128000f;
            var ext = extension.ToLowerInvariant();
            try
            {
                if (ext == ".wav" && b.Length > 12 && Encoding.ASCII.GetString(b, 0, 4) == "RIFF")
                {
                    int byteRate = 0;
                    for (int i = 12; i + 8 <= b.Length;)
                    {
                        string id = Encoding.ASCII.GetString(b, i, 4);
                        int size = BitConverter.ToInt32(b, i + 4);
                        if (id == "fmt ") byteRate = BitConverter.ToInt32(b, i + 16);
                        if (id == "data" && byteRate > 0) { len = (float)Math.Min(size, b.Length - i - 8) / byteRate; break; }
                        i += 8 + size + (size & 1);
                    }
                }
            }
            catch (ArgumentException) { }
            return new AudioClip { len = len };
        }
    }

    static class Png
    {
        static readonly uint[] crcTable = new uint[256];

        static Png()
        {
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                crcTable[n] = c;
            }
        }

        internal static int BE(byte[] b, int i) => b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];

        /// <summary>RGBA, 8 bits; pixels bottom row first as the engine keeps them; missing ones transparent.</summary>
        internal static byte[] Encode(int width, int height, Color[] pixels)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + width * 4];
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color c = pixels != null && y * width + x < pixels.Length ? pixels[y * width + x] : Color.clear;
                        int o = 1 + x * 4;
                        row[o] = B(c.r); row[o + 1] = B(c.g); row[o + 2] = B(c.b); row[o + 3] = B(c.a);
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
            var ihdr = new byte[13];
            Put(ihdr, 0, width); Put(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte B(float f) => (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255);

        static void Put(byte[] b, int i, int v)
        {
            b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            Put(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8; i++) crc = crcTable[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
            foreach (var d in data) crc = crcTable[(crc ^ d) & 0xFF] ^ (crc >> 8);
            var tail = new byte[4];
            Put(tail, 0, (int)~crc);
            s.Write(tail, 0, 4);
        }
    }

    /// <summary>Kept in playerprefs.json under persistentDataPath; written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file;

        static Dictionary<string, string> Values
        {
            get
            {
                var f = Path.Combine(EngineHost.PersistentDataPath, "playerprefs.json");
                if (f != file || values == null)
                {
                    file = f;
                    values = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        static string Get(string key, string prefix) =>
            Values.TryGetValue(key, out var v) && v.StartsWith(prefix) ? v.Substring(prefix.Length) : null;

        public static int GetInt(string key, int defaultValue = 0) => int.TryParse(Get(key, "i:"), out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Set(key, "i:" + value);
        public static string GetString(string key, string defaultValue = "") => Get(key, "s:") ?? defaultValue;
        public static void SetString(string key, string value) => Set(key, "s:" + value);
        public static void Save() => File.WriteAllText(Path.Combine(EngineHost.PersistentDataPath, "playerprefs.json"), JsonSerializer.Serialize(Values));

        internal static void Forget() { values = null; file = null; }
    }
}
