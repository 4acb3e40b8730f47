// Stand-in for UnityEngine's Texture, Texture2D and image conversion (PNG/JPEG through StbImageSharp and StbImageWriteSharp).
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        R16 = 9,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14,
        RHalf = 15,
        RGHalf = 16,
        RGBAHalf = 17,
        RFloat = 18,
        RGFloat = 19,
        RGBAFloat = 20,
        ETC_RGB4 = 34,
        ETC2_RGBA8 = 47,
        RG16 = 62,
        R8 = 63
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        protected Texture()
        {
            filterMode = FilterMode.Bilinear;
            wrapMode = TextureWrapMode.Repeat;
        }

        public virtual int width
        {
            get { return m_Width; }
        }

        public virtual int height
        {
            get { return m_Height; }
        }

        public FilterMode filterMode { get; set; }

        public TextureWrapMode wrapMode { get; set; }
    }

    // Pixels are kept as Color32, row 0 being the bottom row as in Unity. Formats without alpha store alpha as 255.
    public class Texture2D : Texture
    {
        private static readonly byte[] s_PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        private Color32[] m_Pixels;
        private TextureFormat m_Format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            if (width <= 0 || height <= 0)
            {
                throw new UnityException("Failed to create texture because of invalid parameters (" + width + "x" + height + ").");
            }
            // mipChain and linear are ignored, so the texture never has mip levels. In Unity,
            // mipChain true gives the texture a chain of smaller levels.
            m_Format = textureFormat;
            Allocate(width, height);
        }

        public Color GetPixel(int x, int y)
        {
            return ToColor(m_Pixels[Index(x, y)]);
        }

        public Color[] GetPixels()
        {
            return GetPixels(0);
        }

        public Color[] GetPixels(int miplevel)
        {
            // miplevel is ignored here, as it is in GetPixels32, SetPixels and SetPixels32, so
            // every level means the full-size pixels. Unity works on the smaller array of the mip
            // level asked for.
            Color[] result = new Color[m_Pixels.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = ToColor(m_Pixels[i]);
            }
            return result;
        }

        public Color32[] GetPixels32()
        {
            return GetPixels32(0);
        }

        public Color32[] GetPixels32(int miplevel)
        {
            return (Color32[])m_Pixels.Clone();
        }

        public void SetPixel(int x, int y, Color color)
        {
            m_Pixels[Index(x, y)] = Store(ToColor32(color));
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels(colors, 0);
        }

        public void SetPixels(Color[] colors, int miplevel)
        {
            if (colors == null)
            {
                throw new ArgumentNullException(nameof(colors));
            }
            CheckLength(colors.Length, "SetPixels");
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                m_Pixels[i] = Store(ToColor32(colors[i]));
            }
        }

        public void SetPixels32(Color32[] colors)
        {
            SetPixels32(colors, 0);
        }

        public void SetPixels32(Color32[] colors, int miplevel)
        {
            if (colors == null)
            {
                throw new ArgumentNullException(nameof(colors));
            }
            CheckLength(colors.Length, "SetPixels32");
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                m_Pixels[i] = Store(colors[i]);
            }
        }

        public void Apply()
        {
        }

        public bool LoadImage(byte[] data)
        {
            return LoadImage(data, false);
        }

        // As in Unity, a PNG loads as ARGB32 and a JPEG as RGB24, and the texture takes the image's size.
        // Data that is neither, or that does not decode, leaves the texture as it was and returns false.
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            bool isPng = StartsWith(data, s_PngSignature);
            bool isJpeg = data.Length >= 3 && data[0] == 0xFF && data[1] == 0xD8 && data[2] == 0xFF;
            if (!isPng && !isJpeg)
            {
                return false;
            }
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null || image.Data == null || image.Width <= 0 || image.Height <= 0
                || image.Data.Length < image.Width * image.Height * 4)
            {
                return false;
            }
            // markNonReadable is ignored and the pixels stay readable. In Unity it drops the CPU
            // copy, and after that GetPixels and EncodeToPNG fail.
            m_Format = isPng ? TextureFormat.ARGB32 : TextureFormat.RGB24;
            Allocate(image.Width, image.Height);
            byte[] bytes = image.Data;
            for (int row = 0; row < m_Height; row++)
            {
                int source = row * m_Width * 4;
                int target = (m_Height - 1 - row) * m_Width;
                for (int x = 0; x < m_Width; x++)
                {
                    int offset = source + x * 4;
                    m_Pixels[target + x] = Store(new Color32(bytes[offset], bytes[offset + 1], bytes[offset + 2], bytes[offset + 3]));
                }
            }
            return true;
        }

        // Formats without alpha are written as RGB PNGs, the others as RGBA.
        public byte[] EncodeToPNG()
        {
            bool withAlpha = HasAlpha(m_Format);
            int channels = withAlpha ? 4 : 3;
            byte[] bytes = new byte[m_Width * m_Height * channels];
            for (int row = 0; row < m_Height; row++)
            {
                int source = (m_Height - 1 - row) * m_Width;
                int target = row * m_Width * channels;
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[source + x];
                    int offset = target + x * channels;
                    bytes[offset] = c.r;
                    bytes[offset + 1] = c.g;
                    bytes[offset + 2] = c.b;
                    if (withAlpha)
                    {
                        bytes[offset + 3] = c.a;
                    }
                }
            }
            StbImageWriteSharp.ColorComponents components = withAlpha
                ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha
                : StbImageWriteSharp.ColorComponents.RedGreenBlue;
            using (MemoryStream stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(bytes, m_Width, m_Height, components, stream);
                return stream.ToArray();
            }
        }

        internal override void OnCloned()
        {
            base.OnCloned();
            m_Pixels = (Color32[])m_Pixels.Clone();
        }

        private void Allocate(int width, int height)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color32[width * height];
            Color32 blank = Store(new Color32(0, 0, 0, 0));
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                m_Pixels[i] = blank;
            }
        }

        private void CheckLength(int length, string method)
        {
            if (length < m_Pixels.Length)
            {
                throw new ArgumentException("Texture2D." + method + ": size of data to be filled (" + m_Pixels.Length
                    + ") is larger than the array passed in (" + length + ").");
            }
        }

        // Coordinates outside the texture wrap or clamp by wrapMode, as Unity's GetPixel and SetPixel do.
        private int Index(int x, int y)
        {
            return Wrap(y, m_Height) * m_Width + Wrap(x, m_Width);
        }

        private int Wrap(int value, int size)
        {
            if (value >= 0 && value < size)
            {
                return value;
            }
            switch (wrapMode)
            {
                case TextureWrapMode.Clamp:
                    return value < 0 ? 0 : size - 1;
                case TextureWrapMode.Mirror:
                    {
                        int period = size * 2;
                        int m = ((value % period) + period) % period;
                        return m < size ? m : period - 1 - m;
                    }
                case TextureWrapMode.MirrorOnce:
                    {
                        int mirrored = value < 0 ? -value - 1 : value;
                        return mirrored < size ? mirrored : size - 1;
                    }
                default:
                    return ((value % size) + size) % size;
            }
        }

        private Color32 Store(Color32 c)
        {
            // Only alpha is forced here, and RGB keeps 8 bits per channel whatever the format.
            // Unity stores just the channels and precision of the format, so there an R8 texture
            // drops green and blue, and RGB565 loses low bits.
            if (!HasAlpha(m_Format))
            {
                c.a = 255;
            }
            return c;
        }

        private static bool HasAlpha(TextureFormat format)
        {
            switch (format)
            {
                case TextureFormat.RGB24:
                case TextureFormat.RGB565:
                case TextureFormat.DXT1:
                case TextureFormat.ETC_RGB4:
                case TextureFormat.R8:
                case TextureFormat.R16:
                case TextureFormat.RG16:
                case TextureFormat.RHalf:
                case TextureFormat.RGHalf:
                case TextureFormat.RFloat:
                case TextureFormat.RGFloat:
                    return false;
                default:
                    return true;
            }
        }

        private static bool StartsWith(byte[] data, byte[] prefix)
        {
            if (data.Length < prefix.Length)
            {
                return false;
            }
            for (int i = 0; i < prefix.Length; i++)
            {
                if (data[i] != prefix[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static Color ToColor(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }

        private static Color32 ToColor32(Color c)
        {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        private static byte ToByte(float value)
        {
            if (float.IsNaN(value) || value <= 0f)
            {
                return 0;
            }
            if (value >= 1f)
            {
                return 255;
            }
            return (byte)MathF.Round(value * 255f);
        }
    }
}
