/*
 * Adds a Color32 array, colors, to the partial ImageProgressMessage.
 */
using UnityEngine;

public partial class ImageProgressMessage
{
    public Color32[] colors;
}
