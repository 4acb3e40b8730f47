/*
 * Places the 3D-mode loupe frame on the canvas near a screen point and aims its lens camera at the
 * world point under that point, as seen by the main 3D camera. The frame is kept below a top limit
 * derived from the workspace panel's offsets and inside the canvas sides. The lens camera's
 * orthographic size is set from the loupe height and the camera viewport height.
 */
using UnityEngine;
/// <summary>
/// Класс отвечающий за логику лупы в 3D режиме
/// </summary>
/// <remarks>Отличается от 2D способом определения положения линзы</remarks>
public class Loupe3D : Loupe
{
    [SerializeField]
    private CameraManager3D m_cameraManager;

    private Camera m_loupeCameraComponent;

    [SerializeField]
    private RectTransform m_workspaceRect;

    /// <summary>
    /// <para> <inheritdoc cref="Loupe.UpdatePosition(Vector3, Vector3)" /> </para>
    /// <para>Особенности 3D режима</para>
    /// </summary>
    public override void UpdatePosition(Vector3 screenPos, Vector3 worldPos)
    {
        SetLoupePrecision3D();
        // Screen pixels are converted to canvas units and shifted so the canvas centre is the
        // origin, then raised by half the loupe height.
        Vector2 newPos = screenPos / m_canvas.scaleFactor;
        Vector2 size = ((RectTransform)transform).sizeDelta;
        float canvasHeight = m_canvas.GetComponent<RectTransform>().rect.height;
        float canvasWidth = m_canvas.GetComponent<RectTransform>().rect.width;
        newPos.x = newPos.x - canvasWidth / 2;
        newPos.y = newPos.y - canvasHeight / 2;
        newPos.y = newPos.y + size.y / 2;
        // The top limit is 130 units plus the anchored y offsets from the workspace panel up to
        // the Canvas object; the point a third of the loupe height above its centre may not pass
        // it.
        float minYSpace = 130;
        var parent = m_workspaceRect;
        while (parent.name != "Canvas")
        {
            minYSpace += parent.anchoredPosition.y;
            parent = (RectTransform)parent.parent;
        }
        if (newPos.y + size.y / 3 > canvasHeight / 2 + minYSpace)
        {
            newPos.y = canvasHeight / 2 + minYSpace - size.y / 3;
        }
        // The centre is held at least Size.x/4 from each side: on a 1080-wide canvas with Size.x
        // 400, x is capped at 540 - 100 = 440.
        if (newPos.x + Size.x / 4 > canvasWidth / 2)
        {
            newPos.x = newPos.x + (canvasWidth / 2 - newPos.x - Size.x / 4);
        }
        else if (newPos.x - Size.x / 4 < -canvasWidth / 2)
        {
            newPos.x = newPos.x + (-canvasWidth / 2 - newPos.x + Size.x / 4);
        }
        transform.localPosition = newPos;
        m_loupeCamera.position = m_cameraManager.MainCamera.ScreenToWorldPoint(screenPos);
    }

    private void SetLoupePrecision3D()
    {
        // The lens size is the loupe's share of the camera viewport height times the minimum
        // orthographic size. Loupe 300, canvas 1920 and viewport height 0.7 give 300/1344*6 ≈
        // 1.34, then 0.9 of that ≈ 1.21.
        float canvasHeight = m_canvas.GetComponent<RectTransform>().rect.height;
        // Обновление размера области захвата камерой лупы
        float lensSize = m_loupeRect.rect.height / (canvasHeight * m_cameraManager.MainCamera.rect.height) *
        m_cameraManager.MinOrtoSize;
        if (m_loupeCameraComponent == null) { return; }
        m_loupeCameraComponent.orthographicSize = lensSize * .9f;
    }

    private void Awake()
    {
        // Caches the lens camera once, so SetLoupePrecision3D returns early while it is absent.
        m_loupeCameraComponent = m_loupeCamera.GetComponent<Camera>();
    }

    protected override bool IsLoupeEnabled { get { return AppData.LoupeEnabled; } }
}
