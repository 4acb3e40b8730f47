using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// The enlarged picture shown over the grid while a long-tapped tile's action sheet is open: it grows from the tile
// to the middle of the screen, with the save's progress over it and the lock or completed mark.
public class BigPreview : MonoBehaviour
{
    private const float GrowTime = 0.2f;

    [SerializeField] private RectTransform m_picture;
    [SerializeField] private RawImage m_image;
    [SerializeField] private RawImage m_progress;
    [SerializeField] private GameObject m_lock;
    [SerializeField] private GameObject m_completedMark;
    [SerializeField] private Vector2 m_size = new Vector2(900f, 900f);

    private Texture2D m_progressTexture;

    public void Init(RectTransform from, Texture2D texture, bool locked, ISavedWorkData save)
    {
        Close();
        gameObject.SetActive(true);
        m_image.texture = texture;
        m_lock.SetActive(locked);
        m_completedMark.SetActive(save != null && save.Completed);
        if (save != null && save.Preview != null)
        {
            m_progressTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            m_progressTexture.filterMode = FilterMode.Point;
            m_progressTexture.LoadImage(save.Preview);
        }
        m_progress.texture = m_progressTexture;
        m_progress.gameObject.SetActive(m_progressTexture != null);

        var corners = new Vector3[4];
        from.GetWorldCorners(corners);
        StartCoroutine(Grow((corners[0] + corners[2]) / 2f, corners[2] - corners[0]));
    }

    public void Close()
    {
        StopAllCoroutines();
        if (m_progressTexture != null)
        {
            Destroy(m_progressTexture);
            m_progressTexture = null;
        }
        gameObject.SetActive(false);
    }

    private IEnumerator Grow(Vector3 fromCentre, Vector2 fromSize)
    {
        Vector3 centre = transform.position;
        for (float t = 0f; t < GrowTime; t += Time.deltaTime)
        {
            m_picture.position = Vector3.Lerp(fromCentre, centre, t / GrowTime);
            m_picture.sizeDelta = Vector2.Lerp(fromSize, m_size, t / GrowTime);
            yield return null;
        }
        m_picture.position = centre;
        m_picture.sizeDelta = m_size;
    }
}
