/*
 * Pooled cell for a bonus image that carries a busyness state and gives its two images their own
 * materials.
 */
using UnityEngine;

public class BonusViewElement : NewViewElement
{
    private bool m_materialsInited = false;

    public BusynessState State { get; set; }

    void Awake()
    {
        InitMaterials();
    }

    /// <summary>
    /// Awake and Init both call this, because Init can reach an element that was never active and
    /// so never ran Awake; the flag creates the materials once.
    /// </summary>
    private void InitMaterials()
    {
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

    /// <summary>
    /// Completed saves count too.
    /// </summary>
    protected override string GetSaveId()
    {
        return MainManager.Instance.SavedWorksList.LastSaveOfImageIdWithCompleted(m_viewableInfo.Id);
    }

    public enum BusynessState
    {
        Free,
        Hidden,
        Busy
    }
}
