using System;
using System.Collections.Generic;

// Library impressions per picture until its first click is reported; then the count turns negative.
[Serializable]
public class ImageCounters
{
    private Dictionary<string, int> m_counters = new Dictionary<string, int>();

    public void NewImpression(string imageId)
    {
        int count = GetImpressionsCount(imageId);
        if (count >= 0)
        {
            m_counters[imageId] = count + 1;
        }
    }

    public void MarkAsSent(string imageId)
    {
        m_counters[imageId] = -1;
    }

    public int GetImpressionsCount(string imageId)
    {
        int count;
        return m_counters.TryGetValue(imageId, out count) ? count : 0;
    }
}
