// Stand-in for UnityEngine (Unity engine): textures, sprites, materials, meshes, renderers and Animator that keep what is set. Not the real library.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int width;
        internal int height;

        internal Texture()
        {
        }
    }

    public sealed class Texture2D : Texture
    {
        static Texture2D s_White;

        internal byte[] m_Pixels;
        bool m_Readable;

        internal Texture2D(string name, int width, int height, byte[] rgba32, bool readable)
        {
            this.name = name;
            this.width = width;
            this.height = height;
            m_Pixels = rgba32 ?? new byte[width * height * 4];
            if (m_Pixels.Length != width * height * 4)
                throw new ArgumentException("Expected " + width * height * 4 + " bytes of RGBA32 pixels", nameof(rgba32));
            m_Readable = readable;
        }

        public static Texture2D whiteTexture => s_White ??= new Texture2D("UnityWhite", 4, 4, Filled(4, 4, 255), true);

        public bool isReadable => m_Readable;

        public byte[] GetRawTextureData() => (byte[])m_Pixels.Clone();

        internal static byte[] Filled(int width, int height, byte value)
        {
            byte[] pixels = new byte[width * height * 4];
            Array.Fill(pixels, value);
            return pixels;
        }
    }

    public static class ImageConversion
    {
        static uint[] s_CrcTable;

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            if (!tex.isReadable)
                throw new ArgumentException("Texture '" + tex.name + "' is not readable");
            MemoryStream rows = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(rows, CompressionLevel.Optimal, true))
            {
                for (int y = tex.height - 1; y >= 0; y--)
                {
                    zlib.WriteByte(0);
                    zlib.Write(tex.m_Pixels, y * tex.width * 4, tex.width * 4);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            BigEndian(header, 0, (uint)tex.width);
            BigEndian(header, 4, (uint)tex.height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", rows.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void WriteChunk(Stream png, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            BigEndian(chunk, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            BigEndian(chunk, data.Length + 8, Crc(chunk, 4, data.Length + 4));
            png.Write(chunk);
        }

        static void BigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        static uint Crc(byte[] buffer, int offset, int count)
        {
            if (s_CrcTable == null)
            {
                s_CrcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    s_CrcTable[n] = c;
                }
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = offset; i < offset + count; i++)
                crc = s_CrcTable[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }
    }

    public sealed class Sprite : Object
    {
        internal Texture2D texture;

        internal Sprite()
        {
        }
    }

    public class Material : Object
    {
        internal Material()
        {
        }

        public Texture mainTexture { get; set; }
    }

    public sealed class Mesh : Object
    {
        internal Vector3 boundsCenter = Vector3.zero;
        internal Vector3 boundsSize = Vector3.one;

        internal Mesh()
        {
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = Array.Empty<Material>();

        public Bounds bounds
        {
            get
            {
                Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
                Vector3 center = mesh != null ? mesh.boundsCenter : Vector3.zero;
                Vector3 half = (mesh != null ? mesh.boundsSize : Vector3.one) * 0.5f;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                    Vector3 p = transform.TransformPoint(center + corner);
                    min = new Vector3(MathF.Min(min.x, p.x), MathF.Min(min.y, p.y), MathF.Min(min.z, p.z));
                    max = new Vector3(MathF.Max(max.x, p.x), MathF.Max(max.y, p.y), MathF.Max(max.z, p.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value == null ? Array.Empty<Material>() : (Material[])value.Clone();
        }
    }

    public sealed class LineRenderer : Renderer
    {
        readonly List<Vector3> m_Positions = new List<Vector3>();

        public int positionCount
        {
            get => m_Positions.Count;
            set
            {
                int count = Math.Max(0, value);
                if (count < m_Positions.Count)
                    m_Positions.RemoveRange(count, m_Positions.Count - count);
                while (m_Positions.Count < count)
                    m_Positions.Add(Vector3.zero);
            }
        }

        public bool useWorldSpace { get; set; } = true;

        public Vector3 GetPosition(int index) => index >= 0 && index < m_Positions.Count ? m_Positions[index] : Vector3.zero;

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < m_Positions.Count)
                m_Positions[index] = position;
            else
                Debug.LogError("LineRenderer.SetPosition index " + index + " out of bounds");
        }
    }

    public class Animator : Behaviour
    {
        internal readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void ResetTrigger(string name) => parameters[name] = false;

        public void SetBool(string name, bool value) => parameters[name] = value;

        public void SetFloat(string name, float value) => parameters[name] = value;

        public void SetInteger(string name, int value) => parameters[name] = value;

        public void SetTrigger(string name) => parameters[name] = true;
    }
}
