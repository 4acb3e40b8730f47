/*
 * Re-textures and recolours one cube mesh. Start calls Init, which takes the child MeshFilter's
 * mesh and rewrites its UVs so every face shows one cell of a 5×5 atlas chosen by m_colorIndex. It
 * then fills the vertex colours with an entry from colorsList. The static constructor fills
 * colorsList with six colours before any instance runs.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Tutorial3DMoveVoxCube : MonoBehaviour
{
    [SerializeField]
    private int m_colorIndex = -1;
    private static Dictionary<int, Material> s_materials;

    Mesh m_mesh;

    void Start()
    {
        Init();
    }

    static Tutorial3DMoveVoxCube()
    {
        colorsList = new List<Color32>()
        {
                new Color32(240, 116, 28, 1),
                new Color32(236, 144, 24,  1),
                new Color32(240, 240, 240, 1),
                new Color32(187, 187, 187, 1),
                new Color32(34, 34, 34,  1),
                new Color32(220, 77, 110, 1)
        };

        s_materials = new Dictionary<int, Material>();
    }

    private void Init()
    {
        s_materials.Clear();

        m_mesh = GetComponentInChildren<MeshFilter>().mesh;
        SetNumbers();

        // colorsList is indexed from 1 here, so m_colorIndex 1 picks the first entry and 6 picks
        // the last.
        UpdateRenderColor(colorsList[m_colorIndex-1]);
    }

    void SetNumbers()
    {
        Vector2[] uvs = m_mesh.uv;

        int countColumns = 5;
        int countRows = 5;

        int gridSize = Mathf.Max(countColumns, countRows);

        float letWidth = 1.0f / countColumns;
        float letHeight = 1.0f / countRows;
        Vector2 letSize0 = new Vector2(letWidth, 0.0f);
        Vector2 letSize1 = new Vector2(0.0f, letHeight);
        Vector2 letSizeW = new Vector2(letWidth, letHeight);
        // Integer division gives the column and the remainder gives the row. For example,
        // m_colorIndex 7 gives x = 7/5*0.2 = 0.2 and y = 7%5*0.2 = 0.4, the lower-left corner of a
        // 0.2-wide cell.
        Vector2 up = new Vector2(m_colorIndex / gridSize * letWidth, m_colorIndex % gridSize * letHeight);

        // Each group of four indices gets the cell's four corners, and the order within a group
        // decides which vertex gets which corner. Indices 0 to 23 are written, so the mesh needs
        // at least 24 UVs.
        uvs[6] = up + letSize0;
        uvs[7] = up;
        uvs[10] = up + letSizeW;
        uvs[11] = up + letSize1;

        uvs[1] = up + letSize0;
        uvs[0] = up;
        uvs[3] = up + letSizeW;
        uvs[2] = up + letSize1;


        up = new Vector2(m_colorIndex / gridSize * letWidth, m_colorIndex % gridSize * letHeight);

        uvs[4] = up + letSize0;
        uvs[5] = up;
        uvs[8] = up + letSizeW;
        uvs[9] = up + letSize1;

        uvs[13] = up + letSize0;
        uvs[14] = up;
        uvs[12] = up + letSizeW;
        uvs[15] = up + letSize1;


        up = new Vector2(m_colorIndex / gridSize * letWidth, m_colorIndex % gridSize * letHeight);

        uvs[23] = up + letSize0;
        uvs[20] = up;
        uvs[22] = up + letSizeW;
        uvs[21] = up + letSize1;

        uvs[19] = up + letSize0;
        uvs[16] = up;
        uvs[18] = up + letSizeW;
        uvs[17] = up + letSize1;
        // Mesh.uv returns a copy, so the edited array has to be assigned back.
        m_mesh.uv = uvs;
    }

    void UpdateRenderColor(Color color)
    {
        Color[] colors = new Color[m_mesh.vertices.Length];
        // Alpha is set to 0 whatever alpha the input colour has.
        Color colorNew = new Color(color.r,color.g,color.b,0);
        for (int i = 0; i < colors.Length; i++)
        {
            colors[i] = colorNew;
        }

        m_mesh.colors = colors;
    }

}
