/*
 * Pairs a screen position with a colour as two public fields.
 */
using UnityEngine;

public partial class PixelColorMessage
{
    public Vector2 pos;
    public Color color;
}
