/*
 * One room entry in the join list, carrying LAN or online room data, a busyness state used for
 * pooling, and its own materials built from two shaders.
 */
using UnityEngine;
using UnityEngine.UI;

public class JoinViewElement : LibrarySubPageViewElement
{
    public LanConnectionInfo lanInfo;
    public RoomInfo roomInfo;
    public enum BusynessState
    {
        Free,
        Hidden,
        Busy
    }
    public BusynessState State { get; set; }

    bool m_materialsInited = false;

    void Awake()
    {
        InitMaterials();
    }

    void InitMaterials()
    {
        // Guarded so the materials are created only once, whether Awake or Init runs first.
        if (!m_materialsInited)
        {
            m_filterImage.material = new Material(Shader.Find("My/SimpleTiledShader"));
            m_image.material = new Material(Shader.Find("My/GrayAndResComposeShader"));
            m_materialsInited = true;
        }
    }

    public override void Init(ImageInfo imageInfo)
    {
        InitMaterials();
        base.Init(imageInfo);
    }

    protected override string GetSaveId()
    {
        return null;
    }
}
