/*
 * A day cell of the daily tab that tracks its pool state, shows its day number and creates its two
 * materials only once. The materials are ready whether Awake or Init runs first. Its save id comes
 * from LastSaveOfImageIdWithCompleted, and while not loaded it shows a waiter 0.1 seconds after
 * being enabled.
 */
using Assets.Scripts.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class DailyViewElement : NewViewElement
{
    public enum BusynessState
    {
        Free,
        Hidden,
        Busy
    }

    [SerializeField]
    private Text m_dayField;

    /// <summary>
    /// Set by callers outside this class; DailyView reuses Free elements before Hidden ones.
    /// </summary>
    public BusynessState State { get; set; }
    private bool _materialsInited;

    private void Awake()
    {
        InitMaterials();
    }

    /// <summary>
    /// The flag makes this run once, so Init on an element whose Awake has not yet run still gets
    /// its materials.
    /// </summary>
    private void InitMaterials()
    {
        if (!_materialsInited)
        {
            m_filterImage.material = new Material(Shader.Find("My/SimpleTiledShader"));

            m_image.material = new Material(Shader.Find("My/GrayAndResComposeShader"));

            _materialsInited = true;
        }
    }
    public override void Init(ImageInfo imageInfo)
    {
        InitMaterials();
        base.Init(imageInfo);

        m_dayField.text = ((DailyImageInfo)imageInfo).DateTime.Day.ToString();
    }

    protected override string GetSaveId()
    {
        return MainManager.Instance.SavedWorksList.LastSaveOfImageIdWithCompleted(m_viewableInfo.Id);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if(!Loaded)
        {
            Invoke("ShowWaiter", 0.1f);
        }
    }
}
