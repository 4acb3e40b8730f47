/*
 * Holds the pointer position at which a drag started.
 */
using UnityEngine;

public partial class PullHandler
{
    private Vector3 m_startDragMousePos;
}
