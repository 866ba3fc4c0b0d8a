// Stand-in for the Unity engine, made for this project: assets and the Resources folder.
// Resources reads the Resources/ folder beside the assemblies; prefabs and controllers are registered by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        /// <summary>
        /// Register and Clear have no Resources counterpart in Unity. A registered asset is
        /// returned first whenever it fits the requested type.
        /// </summary>
        public static void Register(string path, Object asset) { registered[path] = asset; }
        internal static void Clear() { registered.Clear(); loaded.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (registered.TryGetValue(path, out Object asset) && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            string key = systemTypeInstance.Name + ":" + path;
            if (loaded.TryGetValue(key, out asset)) return asset;
            asset = FromFile(Path.Combine(Root, path), systemTypeInstance);
            if (asset != null) loaded[key] = asset;
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var all = new List<T>();
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return all.ToArray();
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                string name = Path.GetFileNameWithoutExtension(file);
                if (Load(path.TrimEnd('/') + "/" + name, typeof(T)) is T asset) all.Add(asset);
            }
            return all.ToArray();
        }

        /// <summary>
        /// The asset is loaded at once, before this returns. In Unity, LoadAsync loads in the
        /// background and finishes later.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return new ResourceRequest { asset = Load(path, typeof(T)) };
        }

        /// <summary>
        /// Does nothing here, and UnloadUnusedAssets below also unloads nothing. Unity's
        /// UnloadAsset frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        private static Object FromFile(string path, Type type)
        {
            string name = Path.GetFileName(path);
            // Only .txt, .xml and .bytes text, .png images and .wav sounds are found on disk here.
            // Unity's Resources also holds many other asset types.
            foreach (string ext in new[] { ".txt", ".xml", ".bytes" })
                if (File.Exists(path + ext) && type.IsAssignableFrom(typeof(TextAsset)))
                    return new TextAsset(File.ReadAllBytes(path + ext)) { name = name };
            if (File.Exists(path + ".png"))
            {
                byte[] png = File.ReadAllBytes(path + ".png");
                var texture = new Texture2D(BigEndian(png, 16), BigEndian(png, 20)) { name = name };
                if (type == typeof(Sprite))
                    return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f, 0, SpriteMeshType.Tight);
                if (type.IsAssignableFrom(typeof(Texture2D))) return texture;
            }
            if (File.Exists(path + ".wav") && type.IsAssignableFrom(typeof(AudioClip)))
                return new AudioClip(name, WavLength(File.ReadAllBytes(path + ".wav")));
            return null;
        }

        private static int BigEndian(byte[] b, int at) { return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3]; }

        // Длина звука по заголовку WAV: размер данных / байт в секунду
        private static float WavLength(byte[] wav)
        {
            int byteRate = 1, at = 12;
            while (at + 8 <= wav.Length)
            {
                string id = Encoding.ASCII.GetString(wav, at, 4);
                int size = BitConverter.ToInt32(wav, at + 4);
                if (id == "fmt ") byteRate = BitConverter.ToInt32(wav, at + 16);
                if (id == "data") return size / (float)byteRate;
                at += 8 + size;
            }
            return 0f;
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// ReadPixels and Apply do nothing here, so the texture keeps no pixels. In Unity,
        /// ReadPixels copies from the active render target and Apply uploads the changes.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        // Рисования здесь нет: картинка пустая, кодируется как PNG того же размера
        public byte[] EncodeToJPG(int quality)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 8, 2, 0, 0, 0 };
            BitConverter.GetBytes(width).CopyTo(header, 0); Array.Reverse(header, 0, 4);
            BitConverter.GetBytes(height).CopyTo(header, 4); Array.Reverse(header, 4, 4);
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        private static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] len = BitConverter.GetBytes(data.Length); Array.Reverse(len);
            s.Write(len);
            byte[] body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type).CopyTo(body, 0);
            data.CopyTo(body, 4);
            s.Write(body);
            uint crc = 0xffffffff;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            byte[] c = BitConverter.GetBytes(~crc); Array.Reverse(c);
            s.Write(c);
        }
    }

    public enum SpriteMeshType { FullRect, Tight }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// pivot, pixelsPerUnit, extrude and meshType are ignored here. Unity's Sprite.Create uses
        /// them for the sprite's pivot, its size in units and its mesh.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AnimationClip : Object
    {
        public float length { get; private set; }
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; private set; }
        public RuntimeAnimatorController(string name, params AnimationClip[] clips) { this.name = name; animationClips = clips; }
    }

    public class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(string name) { this.name = name; }
        public Material(Material source)
        {
            name = source.name;
            textures = new Dictionary<string, Texture>(source.textures);
            colors = new Dictionary<string, Color>(source.colors);
        }
        public void SetTexture(string propertyName, Texture value) { textures[propertyName] = value; }
        public Texture GetTexture(string propertyName) { return textures.TryGetValue(propertyName, out Texture t) ? t : null; }
        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
        public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
    }
}
