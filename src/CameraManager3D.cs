/*
 * Drives the orthographic 3D-mode camera from user input. Pan, orbit and zoom each first drop the
 * centred state through OnDecentrate, and all input is ignored while a coroutine animation runs or
 * IsCameraManagerDisabled is set. Init must be called first. One frame later it fits the camera
 * viewport to the canvas panel and records the starting framing as both the initial and the
 * centring target. The centre button moves between the current view and a stored target, swapping
 * the two after each animation, and zoom changes push a 0–1 depth value to GameController.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using Assets.Scripts.Helper;

/// <summary>
/// Класс отвечающий за управление камерой в 3D режиме
/// </summary>
public class CameraManager3D : MonoBehaviour
{
    [SerializeField]
    private RectTransform m_canvasRectTransform;
    [SerializeField]
    private Camera m_camera;
    [SerializeField]
    private RectTransform m_cameraSpace;
    /// <summary>
    /// True until the first centring or manual input; while set, the first centring goes to a fixed
    /// preset framing instead of the recorded one.
    /// </summary>
    private bool m_isStartCentrate = true;
    [SerializeField]
    private float _animCentrationTime = .3f;
    [SerializeField]
    private Transform _voxTransform;
    [SerializeField]
    private Loupe3D m_loupe;
    [SerializeField]
    private Animator m_centrateButtonAnimator;
    [SerializeField]
    private Camera m_saveCamera;
    /// <summary>
    /// Zoom range in orthographic size units; SendZPartToVoxes maps it to a depth value and Loupe3D
    /// uses the minimum for its lens scale.
    /// </summary>
    private int m_minOrtographicSize = 6;
    private int m_maxOrtographicSize = 21;
    /// <summary>
    /// Set for the length of AnimateCentration or ZoomOutCoroutine; every input method returns
    /// early while it is set, so manual moves cannot fight the interpolation.
    /// </summary>
    private bool _isAnimating;
    /// <summary>
    /// Mirrors the centre button's IsInCenter animator flag; CenterateCamera toggles it and
    /// OnDecentrate clears it.
    /// </summary>
    private bool _isInCenter = true;
    /// <summary>
    /// Камера в режиме 3D
    /// </summary>
    /// <value>Камера в режиме 3D</value>
    public Camera MainCamera
    {
        get
        {
            return m_camera;
        }
    }
    /// <summary>
    /// Лупа в режиме 3D
    /// </summary>
    /// <value>Лупа в режиме 3D</value>
    public Loupe3D Loupe
    {
        get
        {
            return m_loupe;
        }
    }
    /// <summary>
    /// Максимальный орто размер камеры
    /// </summary>
    /// <value>Орто размер</value>
    public int MaxOrtoSize
    {
        get
        {
            return m_maxOrtographicSize;
        }
    }
    /// <summary>
    /// Минимальный орто размер камеры
    /// </summary>
    /// <value>Орто размер</value>
    public int MinOrtoSize
    {
        get
        {
            return m_minOrtographicSize;
        }
    }
    // Убирает возможность пользовательского управления камерой
    public bool IsCameraManagerDisabled { get; set; }
    private Quaternion _initRotation = Quaternion.identity;
    private Vector3 _initPosition = Vector3.zero;
    /// <summary>
    /// -1 marks the snapshot as not yet taken; DeferredUpdate overwrites these values once Init has
    /// run for a frame.
    /// </summary>
    private float _initOrtographicSize = -1f;
    /// <summary>
    /// Target of the next centring animation; after each animation it holds the framing the camera
    /// just left, so pressing again returns there.
    /// </summary>
    private Quaternion _centrateRotation = Quaternion.identity;
    private Vector3 _centratePosition = Vector3.zero;
    private float _centrateOrtographicSize = -1f;
    /// <summary>
    /// Инициализирует менеджера камеры
    /// </summary>
    public void Init()
    {
        // Only the first purchase event is handled, because OnPurchaseHandler unsubscribes itself.
        IAPWrapper.Instance.OnPurchase += OnPurchaseHandler;
        StartCoroutine(DeferredUpdate());
        m_centrateButtonAnimator.gameObject.SetActive(true);
        m_centrateButtonAnimator.SetBool("IsInCenter", true);
    }

    private IEnumerator DeferredUpdate()
    {
        // Waits one frame before fitting the viewport and recording the start framing.
        yield return null;
        UpdateCameraView();

        _initOrtographicSize = m_camera.orthographicSize;
        _initRotation = m_camera.transform.localRotation;
        _initPosition = m_camera.transform.localPosition;

        _centrateOrtographicSize = _initOrtographicSize;
        _centrateRotation = _initRotation;
        _centratePosition = _initPosition;
    }
    /// <summary>
    /// Меняет значение орто камеры
    /// </summary>
    /// <param name="newSize">Новый размер</param>
    public void ChangeOrtoSize(float newSize)
    {
        if (_isAnimating || IsCameraManagerDisabled)
        {
            return;
        }
        // Any zoom counts as leaving the centred framing, and the depth value is re-sent so the
        // voxel side follows the new size.
        m_camera.orthographicSize = newSize;
        OnDecentrate();
        SendZPartToVoxes();
    }
    /// <summary>
    /// Двигает камеру 
    /// </summary>
    /// <param name="delta">Разница в положении</param>
    public void MoveCamera(Vector3 delta)
    {
        if (_isAnimating || IsCameraManagerDisabled)
        {
            return;
        }
        OnDecentrate();
        m_camera.transform.position += delta;
        // After the move, the world origin's viewport position is clamped to 0–1. The camera is
        // then shifted by minus the world point at that clamped position, which puts the origin at
        // the clamped viewport spot. If the origin was still on screen, that point is the origin
        // itself and the shift is zero.
        Vector3 viewPos = m_camera.WorldToViewportPoint(Vector3.zero);
        viewPos.x = Mathf.Clamp01(viewPos.x);
        viewPos.y = Mathf.Clamp01(viewPos.y);
        m_camera.transform.position += -m_camera.ViewportToWorldPoint(viewPos);
    }

    private void SendZPartToVoxes()
    {
        // InverseLerp clamps to 0–1 with the far end at 85% of the maximum. Size 17.85 or more
        // gives 0, size 6 or less gives 1, and size 10 gives (10-17.85)/(6-17.85) ≈ 0.66.
        float zPos = Mathf.InverseLerp(m_maxOrtographicSize * .85f,
            m_minOrtographicSize, m_camera.orthographicSize);
        GameController.Instance.ChangeCamDepthPosition(zPos);
    }

    /// <summary>
    /// Центрирует камеру
    /// </summary>
    public void CenterateCamera()
    {
        if (_isAnimating || IsCameraManagerDisabled)
        {
            return;
        }
        // The state is toggled before the label is chosen, so the analytics label describes the
        // state being entered: going to centre logs zoom_out.
        _isInCenter = !_isInCenter;
        string zoomAction = string.Empty;
        if (_isInCenter)
        {
            zoomAction = "zoom_out";
        }
        else
        {
            zoomAction = "zoom_in";
        }
        m_centrateButtonAnimator.SetBool("IsInCenter", _isInCenter);
        StartCoroutine(AnimateCentration());
        AnalyticsManager.Instance.GamescreenZoom(zoomAction, "3D");
    }

    private IEnumerator AnimateCentration()
    {
        _isAnimating = true;

        float ortoSizeBefore = m_camera.orthographicSize;
        Quaternion rotateBefore = m_camera.transform.localRotation;
        Vector3 posBefore = m_camera.transform.localPosition;
        // On the very first centring the target is a fixed preset (size 10, current rotation,
        // fixed position) rather than the recorded start framing.
        if (m_isStartCentrate)
        {
            _centrateOrtographicSize = 10;
            _centrateRotation = m_camera.transform.localRotation;
            _centratePosition = new Vector3(-0.06f, -1.2f, -1.2f);
        }
        var timeEndAnime = Time.time + _animCentrationTime;
        while (Time.time < timeEndAnime)
        {
            // t runs from 0 toward 1: with a 0.3 s duration and 0.1 s left, t = 1 - 0.1/0.3 ≈
            // 0.67. The loop can end before t reaches 1, so the exact target values are assigned
            // afterwards.
            float t = 1 - (timeEndAnime - Time.time) / _animCentrationTime;
            m_camera.transform.rotation = Quaternion.Lerp(rotateBefore, _centrateRotation, t);
            m_camera.transform.position = Vector3.Lerp(posBefore, _centratePosition, t);
            m_camera.orthographicSize = Mathf.Lerp(ortoSizeBefore, _centrateOrtographicSize, t);
            SendZPartToVoxes();
            yield return null;
        }
        m_camera.transform.rotation = _centrateRotation;
        m_camera.transform.position = _centratePosition;
        m_camera.orthographicSize = _centrateOrtographicSize;
        SendZPartToVoxes();
        // Storing the pre-animation framing as the new target makes the next press animate back,
        // which gives the toggle behaviour.
        _centrateOrtographicSize = ortoSizeBefore;
        _centrateRotation = rotateBefore;
        _centratePosition = posBefore;
        _isAnimating = false;
        m_isStartCentrate = false;
    }

    /// <summary>
    /// Поворачивает камеру
    /// </summary>
    /// <param name="deltaAngleX">Изменение по оси X</param>
    /// <param name="deltaAngleY">Изменение по оси Y</param>
    public void RotateCamera(float deltaAngleX, float deltaAngleY)
    {
        if (_isAnimating || IsCameraManagerDisabled)
        {
            return;
        }
        OnDecentrate();
        // Yaw orbits around the voxel object's own up axis with no limit.
        m_camera.transform.RotateAround(_voxTransform.position, _voxTransform.up, deltaAngleX);
        Quaternion curRotate = m_camera.transform.rotation;
        float xRot = curRotate.eulerAngles.x;
        // Unity reports euler x in 0–360, so values above 180 are folded to negative to get a
        // signed pitch.
        if (xRot > 180) { xRot -= 360; }
        else if (xRot < -180) { xRot += 360; }
        // Pitch is applied only while it stays short of ±80 degrees in the direction of the step;
        // the check uses the angle before the step.
        if ((xRot > -80 && deltaAngleY > 0) || (xRot < 80 && deltaAngleY < 0))
        {
            m_camera.transform.RotateAround(_voxTransform.position, -m_camera.transform.right, deltaAngleY);
        }
    }

    public void SwitchLoupeOnOff(bool value)
    {
        m_loupe.SwitchOnOff(value);
    }

    /// <summary>
    /// After manual input, the centring target returns to the initial framing recorded in
    /// DeferredUpdate, so the button brings that view back.
    /// </summary>
    private void OnDecentrate()
    {
        m_isStartCentrate = false;
        _centrateOrtographicSize = _initOrtographicSize;
        _centrateRotation = _initRotation;
        _centratePosition = _initPosition;
        // The button object is re-enabled if it was hidden, so it shows again after manual input.
        if (!m_centrateButtonAnimator.gameObject.activeSelf)
        {
            m_centrateButtonAnimator.gameObject.SetActive(true);
        }
        _isInCenter = false;
        m_centrateButtonAnimator.SetBool("IsInCenter", _isInCenter);
    }

    public void ForceZoomOut()
    {
        // Clearing these means a later centre press skips the first-time preset and counts as
        // entering the centre.
        m_isStartCentrate = false;
        _isInCenter = false;
        StartCoroutine(ZoomOutCoroutine());
    }

    /// <summary>
    /// Обновляет позицию лупы
    /// </summary>
    /// <param name="screenPos">Позиция на экране</param>
    public void UpdateLoupe(Vector2 screenPos)
    {
        m_loupe.UpdatePosition(screenPos, Vector3.zero);
    }
    /// <summary>
    /// Обновляет камеру согласно панели Canvas
    /// </summary>
    /// <remarks>Смещает камеру вниз для того, чтобы она не попадала на панели</remarks>
    public void UpdateCameraView()
    {
        // Смещаем камеру в зависимости от размера панели вывода и окна приложения 
        float cameraSpaceYPosition = 0;
        var parent = m_cameraSpace;
        // Sums anchored y offsets from the camera panel up to the object named Canvas, giving the
        // panel's vertical offset from the canvas anchor.
        while (parent != null && parent.name != "Canvas")
        {
            cameraSpaceYPosition += parent.anchoredPosition.y;
            parent = (RectTransform)parent.parent;
        }
        var size = m_cameraSpace.sizeDelta.y;
        // Take canvas height 1920, summed offset -200 and panel height 1200. Then bottom = 1 -
        // (200 + 1200)/1920 ≈ 0.27 and height = (1200 + 150)/1920 ≈ 0.70, both as viewport
        // fractions.
        var bottom = 1f - (-cameraSpaceYPosition + size) / m_canvasRectTransform.rect.height;
        var newHeight = (m_cameraSpace.sizeDelta.y + 150) / m_canvasRectTransform.rect.height;
        m_camera.rect = new Rect(0, bottom, 1, newHeight);
    }

    private IEnumerator ZoomOutCoroutine()
    {
        _isAnimating = true;
        var size = m_camera.orthographicSize;
        var pos = m_camera.transform.position;
        var rot = m_camera.transform.rotation;
        var rect = m_camera.rect;
        // The target size is the save camera's size scaled by its height/width pixel ratio: a
        // 1000x500 save camera with size 8 gives 0.5 * 8 = 4.
        var aspect = (float)m_saveCamera.pixelHeight / m_saveCamera.pixelWidth;
        var targetSize = m_saveCamera.orthographicSize * aspect;
        var targetPos = m_saveCamera.transform.position;
        var targetRot = m_saveCamera.transform.rotation;
        var targetRect = m_saveCamera.rect;
        var timeEndAnime = Time.time + _animCentrationTime;
        while (Time.time < timeEndAnime)
        {
            var t = 1 - (timeEndAnime - Time.time) / _animCentrationTime;
            m_camera.transform.rotation = Quaternion.Lerp(rot, targetRot, t);
            m_camera.transform.position = Vector3.Lerp(pos, targetPos, t);
            m_camera.orthographicSize = Mathf.Lerp(size, targetSize, t);
            // The viewport rect is interpolated too, so the main camera ends with the save
            // camera's screen area.
            m_camera.rect = new Rect(Mathf.Lerp(rect.x, targetRect.x, t),
                Mathf.Lerp(rect.y, targetRect.y, t),
                Mathf.Lerp(rect.width, targetRect.width, t),
                Mathf.Lerp(rect.height, targetRect.height, t));
            yield return null;
        }
        m_camera.orthographicSize = targetSize;
        m_camera.transform.position = targetPos;
        m_camera.transform.rotation = targetRot;
        m_camera.rect = targetRect;
        _isAnimating = false;
    }

    private void OnPurchaseHandler(bool arg1, SubscriptionType arg2)
    {
        // The coroutine keeps running after the unsubscription below.
        StartCoroutine(PurchaseCoroutine());
        IAPWrapper.Instance.OnPurchase -= OnPurchaseHandler;
    }

    private IEnumerator PurchaseCoroutine()
    {
        var endWaiting = Time.time + 3;
        // Waits until 3 seconds pass or any window opens, then one more frame, before re-fitting
        // the viewport to the layout.
        yield return new WaitUntil(() => Time.time > endWaiting || WindowManager.Instance.OpenedWindowsCount > 0);
        yield return null;
        UpdateCameraView();
    }

    /// <summary>
    /// Removes the handler here as well for the case where no purchase event arrived.
    /// </summary>
    private void OnDestroy() { IAPWrapper.Instance.OnPurchase -= OnPurchaseHandler; }
}
