using System;
using UnityEngine;

// Square PNG pictures of a work for sharing and the time-lapse.
public class FreeImageSaver
{
    // The part uv (0..1) of the progress picture, size x size, each picture pixel overlaid with the filter tile. With
    // hints on and the full picture given, pixels not yet coloured show the picture pale.
    public void GetFilteredImage(Texture2D fullTex, Texture2D progressTex, Texture2D filter, Rect uv, int size, bool hints, Action<byte[]> onPng)
    {
        int width = progressTex.width, height = progressTex.height;
        Color[] progress = progressTex.GetPixels();
        Color[] full = fullTex != null && fullTex.width == width && fullTex.height == height ? fullTex.GetPixels() : null;
        Color[] tile = filter != null ? filter.GetPixels() : null;
        var result = new Color[size * size];
        for (int oy = 0; oy < size; oy++)
        {
            float v = (uv.y + (oy + 0.5f) / size * uv.height) * height;
            for (int ox = 0; ox < size; ox++)
            {
                float u = (uv.x + (ox + 0.5f) / size * uv.width) * width;
                int i = Mathf.Clamp((int)u, 0, width - 1) + Mathf.Clamp((int)v, 0, height - 1) * width;
                Color c = progress[i];
                if (hints && full != null && c == Color.white)
                {
                    c = Color.Lerp(Color.white, full[i], 0.25f);
                }
                if (tile != null)
                {
                    Color f = tile[(int)((u - (int)u) * filter.width) + (int)((v - (int)v) * filter.height) * filter.width];
                    c = Color.Lerp(c, new Color(f.r, f.g, f.b, 1f), f.a);
                }
                c.a = 1f;
                result[ox + oy * size] = c;
            }
        }
        onPng.SafeInvoke(Encode(result, size));
    }

    // A 3D picture's shot scaled to size x size; flatten lays it on white.
    public void Get3DImage(byte[] png, int size, bool flatten, Action<byte[]> onPng)
    {
        var source = new Texture2D(1, 1);
        source.LoadImage(png);
        Color[] pixels = source.GetPixels();
        var result = new Color[size * size];
        for (int oy = 0; oy < size; oy++)
        {
            for (int ox = 0; ox < size; ox++)
            {
                Color c = pixels[ox * source.width / size + oy * source.height / size * source.width];
                result[ox + oy * size] = flatten ? Color.Lerp(Color.white, new Color(c.r, c.g, c.b, 1f), c.a) : c;
            }
        }
        onPng.SafeInvoke(Encode(result, size));
    }

    private static byte[] Encode(Color[] pixels, int size)
    {
        var texture = new Texture2D(size, size, TextureFormat.RGBA32, false);
        texture.SetPixels(pixels);
        texture.Apply();
        byte[] png = texture.EncodeToPNG();
        UnityEngine.Object.Destroy(texture);
        return png;
    }
}
