using UnityEngine;

// One cube of a 3D picture; its colour index counts from 1 in the palette.
public class VoxCubeItem : MonoBehaviour
{
    [SerializeField]
    private int m_colorIndex;

    public int ColorIndex
    {
        get { return m_colorIndex; }
    }

    public void SetVisible(bool visible)
    {
        GetComponentInChildren<MeshRenderer>().enabled = visible;
    }

    public void SetColored(Color color)
    {
        GetComponentInChildren<MeshRenderer>().material.color = color;
    }
}
