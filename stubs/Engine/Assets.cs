// Stands in for the Unity engine's assets: Resources, TextAsset, Texture/Texture2D (which keep their PNG bytes)
// and Sprite. Resources.Load reads the `Resources` folder beside the binaries and what the host registered.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static partial class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = path.Replace('\\', '/').Trim('/');
            if (EngineHost.s_assets.TryGetValue(path, out var asset) && asset && systemTypeInstance.IsInstanceOfType(asset))
            {
                return asset;
            }
            var file = FindFile(path);
            if (file == null)
            {
                return null;
            }
            var bytes = File.ReadAllBytes(file);
            string name = Path.GetFileNameWithoutExtension(file);
            // A request for Object or TextAsset loads any file found, even a PNG, as a TextAsset
            // of its raw bytes, whereas Unity returns the asset as it was imported.
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                return new TextAsset(bytes) { _name = name };
            }
            var texture = new Texture2D(2, 2) { _name = name };
            if (!texture.LoadImage(bytes))
            {
                return null;
            }
            if (systemTypeInstance.IsAssignableFrom(typeof(Texture2D)))
            {
                return texture;
            }
            if (systemTypeInstance == typeof(Sprite))
            {
                var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                sprite._name = name;
                return sprite;
            }
            return null;
        }

        private static string FindFile(string path)
        {
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir))
            {
                return null;
            }
            var options = new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive };
            return Directory.EnumerateFiles(dir, Path.GetFileName(path) + ".*", options)
                .Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault();
        }
    }

    public partial class TextAsset : Object
    {
        private readonly byte[] _bytes;

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text
        {
            get
            {
                using (var reader = new StreamReader(new MemoryStream(_bytes), Encoding.UTF8, true))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public partial class Texture : Object
    {
        [NonSerialized] internal int _width;
        [NonSerialized] internal int _height;

        public int width => _width;
        public int height => _height;
    }

    // Keeps the PNG it was loaded from; a texture made with new Texture2D(w, h) encodes as a blank PNG of that size.
    public partial class Texture2D : Texture
    {
        private static readonly byte[] s_signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        [NonSerialized] private byte[] _png;

        public Texture2D(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public bool LoadImage(byte[] data)
        {
            return LoadImage(data, false);
        }

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            // Only PNG data is accepted here, checked by its signature and IHDR header. Unlike
            // Unity's LoadImage, JPG bytes return false and leave the texture unchanged.
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(s_signature)
                || Encoding.ASCII.GetString(data, 12, 4) != "IHDR")
            {
                return false;
            }
            // Only the size is read from the header, and no pixels are decoded.
            _width = ReadInt(data, 16);
            _height = ReadInt(data, 20);
            _png = (byte[])data.Clone();
            return true;
        }

        public byte[] EncodeToPNG()
        {
            // This returns a copy of the bytes that were loaded, not a new encoding of the pixels
            // as Unity makes.
            return (byte[])(_png ?? BlankPng(Math.Max(1, _width), Math.Max(1, _height))).Clone();
        }

        private static int ReadInt(byte[] data, int offset)
        {
            return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
        }

        private static byte[] BlankPng(int width, int height)
        {
            var rows = new byte[(width * 4 + 1) * height];
            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                zlib.Write(rows, 0, rows.Length);
            }
            var header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            var png = new MemoryStream();
            png.Write(s_signature, 0, s_signature.Length);
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", compressed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteInt(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        private static void WriteChunk(Stream output, string type, byte[] body)
        {
            var chunk = new byte[body.Length + 12];
            WriteInt(chunk, 0, body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            Buffer.BlockCopy(body, 0, chunk, 8, body.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < body.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            WriteInt(chunk, body.Length + 8, (int)~crc);
            output.Write(chunk, 0, chunk.Length);
        }
    }

    public partial class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, _name = texture ? texture.name : "" };
        }
    }
}
