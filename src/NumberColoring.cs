using System;
using System.Collections.Generic;
using UnityEngine;

// The colouring of one picture by numbers: every pixel that is not white in the full picture has a number (its
// colour's place in the palette, from 1); colouring it copies its colour into the result texture and adds a history
// step. The picture is complete when every numbered pixel is coloured.
public class NumberColoring
{
    public class History
    {
        public List<Step> Steps = new List<Step>();
    }

    public class Step
    {
        public List<StepVector> Vectors = new List<StepVector>();
    }

    public class StepVector
    {
        public int X;
        public int Y;
    }

    private const int BombRadius = 2;

    private readonly Texture2D m_fullTexture;
    private readonly Texture2D m_resTexture;
    private readonly int[] m_numbers;
    private readonly bool[] m_colored;
    private readonly History m_history = new History();
    private int m_left;

    public List<Color32> Palette { get; private set; }

    // Raised once, when the last numbered pixel is coloured.
    public Action OnCompleted;
    // Raised after each step, by the user or a partner.
    public Action OnChanged;

    // progress is the saved result picture (may be null): its pixels that already hold their colour count as coloured.
    public NumberColoring(Texture2D fullTexture, Texture2D progress)
    {
        m_fullTexture = fullTexture;
        int width = fullTexture.width, height = fullTexture.height;
        m_resTexture = new Texture2D(width, height, TextureFormat.RGBA32, false);
        m_resTexture.filterMode = FilterMode.Point;
        Palette = new List<Color32>();
        Color32[] full = fullTexture.GetPixels32();
        Color32[] saved = progress != null && progress.width == width && progress.height == height ? progress.GetPixels32() : null;
        Color32[] res = new Color32[full.Length];
        m_numbers = new int[full.Length];
        m_colored = new bool[full.Length];
        for (int i = 0; i < full.Length; i++)
        {
            res[i] = new Color32(255, 255, 255, 255);
            if (IsWhite(full[i]))
            {
                continue;
            }
            int number = Palette.IndexOf(full[i]) + 1;
            if (number == 0)
            {
                Palette.Add(full[i]);
                number = Palette.Count;
            }
            m_numbers[i] = number;
            if (saved != null && Same(saved[i], full[i]))
            {
                m_colored[i] = true;
                res[i] = full[i];
            }
            else
            {
                m_left++;
            }
        }
        m_resTexture.SetPixels32(res);
        m_resTexture.Apply();
    }

    public bool IsCompleted
    {
        get { return m_left == 0; }
    }

    public Texture2D GetResTexture()
    {
        return m_resTexture;
    }

    public Texture2D GetFullTexture()
    {
        return m_fullTexture;
    }

    public History GetHistory()
    {
        return m_history;
    }

    // The pixel's number, 0 when it has none.
    public int GetNumber(int x, int y)
    {
        return Inside(x, y) ? m_numbers[x + y * m_fullTexture.width] : 0;
    }

    // The user's stroke: one pixel, every pixel of its number (lasso) or the pixels around it (bomb), each in its own
    // colour. Returns whether anything was coloured.
    public bool ColorPixel(int x, int y, bool isLasso, bool isBomb)
    {
        if (GetNumber(x, y) == 0)
        {
            return false;
        }
        return Paint(x, y, m_fullTexture.GetPixel(x, y), isLasso, isBomb);
    }

    public void SetPixelColorFromPartner(Vector2 pos, Color color, bool isLasso, bool isBomb, int senderId)
    {
        Paint((int)pos.x, (int)pos.y, color, isLasso, isBomb);
    }

    public Color32[] GetImageProgress()
    {
        return m_resTexture.GetPixels32();
    }

    // A partner's result picture: its pixels that hold their colour are coloured here too.
    public void OnGetImageProgress(Color32[] colors)
    {
        if (colors == null || colors.Length != m_numbers.Length)
        {
            return;
        }
        Color32[] full = m_fullTexture.GetPixels32();
        var step = new Step();
        for (int i = 0; i < colors.Length; i++)
        {
            if (m_numbers[i] != 0 && !m_colored[i] && Same(colors[i], full[i]))
            {
                Mark(i, full[i], step);
            }
        }
        Finish(step);
    }

    private bool Paint(int x, int y, Color color, bool isLasso, bool isBomb)
    {
        int width = m_fullTexture.width;
        int number = GetNumber(x, y);
        var step = new Step();
        if (isLasso)
        {
            for (int i = 0; i < m_numbers.Length; i++)
            {
                if (number != 0 && m_numbers[i] == number && !m_colored[i])
                {
                    Mark(i, m_fullTexture.GetPixel(i % width, i / width), step);
                }
            }
        }
        else if (isBomb)
        {
            for (int bx = x - BombRadius; bx <= x + BombRadius; bx++)
            {
                for (int by = y - BombRadius; by <= y + BombRadius; by++)
                {
                    if (GetNumber(bx, by) != 0 && !m_colored[bx + by * width])
                    {
                        Mark(bx + by * width, m_fullTexture.GetPixel(bx, by), step);
                    }
                }
            }
        }
        else if (number != 0 && !m_colored[x + y * width])
        {
            Mark(x + y * width, color, step);
        }
        return Finish(step);
    }

    private void Mark(int index, Color color, Step step)
    {
        int width = m_fullTexture.width;
        m_colored[index] = true;
        m_left--;
        m_resTexture.SetPixel(index % width, index / width, color);
        step.Vectors.Add(new StepVector { X = index % width, Y = index / width });
    }

    private bool Finish(Step step)
    {
        if (step.Vectors.Count == 0)
        {
            return false;
        }
        m_resTexture.Apply();
        m_history.Steps.Add(step);
        OnChanged.SafeInvoke();
        if (m_left == 0)
        {
            OnCompleted.SafeInvoke();
        }
        return true;
    }

    private bool Inside(int x, int y)
    {
        return x >= 0 && y >= 0 && x < m_fullTexture.width && y < m_fullTexture.height;
    }

    private static bool IsWhite(Color32 c)
    {
        return c.r == 255 && c.g == 255 && c.b == 255 && c.a == 255;
    }

    private static bool Same(Color32 a, Color32 b)
    {
        return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;
    }
}
