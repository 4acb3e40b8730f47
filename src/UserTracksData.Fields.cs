/*
 * Gives CellInfo a public center position as a Vector2.
 */
using UnityEngine;

public partial class CellInfo
{
    public Vector2 center;
}
