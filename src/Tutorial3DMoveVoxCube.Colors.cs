using System.Collections.Generic;
using UnityEngine;

public partial class Tutorial3DMoveVoxCube
{
    private static List<Color32> colorsList;

    // The cube's number comes from the cube it sits on.
    private void Awake()
    {
        VoxCubeItem cube = GetComponent<VoxCubeItem>();
        if (cube != null)
        {
            m_colorIndex = cube.ColorIndex;
        }
    }
}
