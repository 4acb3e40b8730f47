using System.Collections.Generic;
using UnityEngine;

// Filter tiles laid once over each picture pixel; 0 is no filter.
public class FilterManager
{
    private const int Size = 8;
    private readonly Dictionary<int, Texture2D> m_filters = new Dictionary<int, Texture2D>();

    public Texture2D GetFilter(int filterId)
    {
        if (filterId <= 0)
        {
            return null;
        }
        Texture2D filter;
        if (m_filters.TryGetValue(filterId, out filter) && filter != null)
        {
            return filter;
        }
        // A cell with a darker rim; higher ids give a stronger rim.
        filter = new Texture2D(Size, Size);
        Color rim = new Color(1f, 1f, 1f, Mathf.Clamp01(0.1f * filterId));
        for (int y = 0; y < Size; y++)
        {
            for (int x = 0; x < Size; x++)
            {
                bool edge = x == 0 || y == 0 || x == Size - 1 || y == Size - 1;
                filter.SetPixel(x, y, edge ? rim : Color.clear);
            }
        }
        filter.Apply();
        m_filters[filterId] = filter;
        return filter;
    }
}
