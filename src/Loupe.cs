using UnityEngine;

// The magnifier: a lens on the canvas over the finger and the camera that fills it.
public class Loupe : MonoBehaviour
{
    [SerializeField]
    protected Canvas m_canvas;
    [SerializeField]
    protected Transform m_loupeCamera;
    [SerializeField]
    protected RectTransform m_loupeRect;

    public Vector2 Size
    {
        get { return m_loupeRect.rect.size; }
    }

    protected virtual bool IsLoupeEnabled
    {
        get { return true; }
    }

    // Shown only while the setting allows it.
    public void SwitchOnOff(bool value)
    {
        gameObject.SetActive(value && IsLoupeEnabled);
    }

    public virtual void UpdatePosition(Vector3 screenPos, Vector3 worldPos)
    {
        transform.position = screenPos;
        m_loupeCamera.position = worldPos;
    }
}
