/*
 * Adds an in-place random reordering to any list, using Unity's random generator.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Helper
{
    public static class ShuffleExtension
    {
        // Fisher-Yates, in place.
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                // The int overload excludes its maximum, so j runs from 0 to i.
                int j = Random.Range(0, i + 1);
                T tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }
    }
}
