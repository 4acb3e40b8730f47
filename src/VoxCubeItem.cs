using System.Linq;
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

    // In the mesh's vertex colours, as the tutorial cubes hold theirs: the material stays the one shared by every cube.
    public void SetColored(Color color)
    {
        Mesh mesh = GetComponentInChildren<MeshFilter>().mesh;
        mesh.colors = Enumerable.Repeat(color, mesh.vertexCount).ToArray();
    }
}
