using UnityEngine;

public partial class CustomGrid
{
    [SerializeField]
    private Vector2 m_spacing;
}
