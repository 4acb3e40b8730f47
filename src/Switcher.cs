/*
 * Animates an on/off switch: UpdateState colours the background at once, then moves the knob to
 * ±m_knobOffset on x and keeps its y. The move is either a snap or a 0.15-second coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// An on/off switch: the knob sits at the right with the "on" colour, or at the left with the "off" colour.
public class Switcher : MonoBehaviour
{
    private const float MoveTime = 0.15f;

    [SerializeField] private RectTransform m_knob;
    [SerializeField] private Image m_background;
    [SerializeField] private float m_knobOffset = 40f;
    [SerializeField] private Color m_onColor = new Color(0.3f, 0.8f, 0.4f);
    [SerializeField] private Color m_offColor = new Color(0.8f, 0.8f, 0.8f);

    public void UpdateState(bool on, bool immediate)
    {
        // Stops a running move, so a quick second toggle starts from wherever the knob is.
        StopAllCoroutines();
        var target = new Vector2(on ? m_knobOffset : -m_knobOffset, m_knob.anchoredPosition.y);
        m_background.color = on ? m_onColor : m_offColor;
        // Coroutines cannot run on an inactive object, so then the knob snaps.
        if (immediate || !isActiveAndEnabled)
        {
            m_knob.anchoredPosition = target;
        }
        else
        {
            StartCoroutine(Move(m_knob.anchoredPosition, target));
        }
    }

    private IEnumerator Move(Vector2 from, Vector2 to)
    {
        // At 60 fps the loop runs about 9 frames and ends just short of t = 0.15.
        for (float t = 0f; t < MoveTime; t += Time.deltaTime)
        {
            m_knob.anchoredPosition = Vector2.Lerp(from, to, t / MoveTime);
            yield return null;
        }
        // The loop stops before t reaches MoveTime, so this puts the knob exactly on the target.
        m_knob.anchoredPosition = to;
    }
}
