using System.Collections.Generic;
using Assets.Scripts.Helper;
using UnityEngine;

// The 3D picture's cubes and palette.
public class GameController : UnitySingleton<GameController>
{
    [SerializeField]
    private Material m_cubeMaterial;

    public List<VoxCubeItem> VoxCubeItems = new List<VoxCubeItem>();
    public ColorSettings ColorSettings = new ColorSettings();

    // 0 when the camera is far, 1 when close: the cubes' shader fades their numbers in by it.
    public void ChangeCamDepthPosition(float zPart01)
    {
        m_cubeMaterial.SetFloat("_CamDepth", zPart01);
    }
}

[System.Serializable]
public class ColorSettings
{
    [SerializeField]
    private List<Color32> m_palette = new List<Color32>();

    public List<Color32> GetColorPaletteList()
    {
        return m_palette;
    }
}
