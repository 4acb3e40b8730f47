/*
 * Moves every child image of this rect straight down at a shared speed, wraps each one back to the
 * top edge when it passes the bottom, and fades it by height. Each wrap and fade start is recorded
 * as keyframes in per-child x, y and alpha curves. Once m_time seconds have passed, the curves are
 * written once into the first clip of the Animator's controller. Curves are keyed by child name,
 * so child names must be unique.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class BannerSnow : MonoBehaviour
{
	private RectTransform m_rectTransform;
	/// <summary>
	/// Curve dictionaries are keyed by child name, which is also the relative path later passed to
	/// SetCurve.
	/// </summary>
	private Dictionary<string, AnimationCurve> m_curvesX = new Dictionary<string, AnimationCurve>();
	private Dictionary<string, AnimationCurve> m_curvesY = new Dictionary<string, AnimationCurve>();
	private Dictionary<string, AnimationCurve> m_curvesA = new Dictionary<string, AnimationCurve>();
	/// <summary>
	/// Length of the recording in seconds; it also sets the fall speed and places each curve's
	/// second key.
	/// </summary>
	private float m_time = 10;
	private bool m_created;
	
	/// <summary>
	/// Per-flake velocity, filled in Awake and read each frame in Update.
	/// </summary>
	private Dictionary<RectTransform,SnowflakeParams> m_snowflakes = new Dictionary<RectTransform, SnowflakeParams>();
	
	Vector2 m_speed = Vector2.zero;
	Vector2 m_randomSpeedDelta = Vector2.zero;

	private float m_timer;

    void Awake()
    {
		// The flake crosses a 500-unit height in m_time seconds; with m_time = 10 the speed is (0,
		// -50) units per second.
		m_speed = new Vector2(
			0,
			-500/m_time);
		m_rectTransform = (RectTransform)transform;
		for (int i = 0; i < m_rectTransform.childCount; i++)
		{
			RectTransform flake = m_rectTransform.GetChild(i).GetComponent<RectTransform>();
			flake.anchoredPosition = new Vector2(
				m_rectTransform.rect.min.x+m_rectTransform.rect.width*Random.Range(0,1f),
				m_rectTransform.rect.max.y - m_rectTransform.rect.height * Random.Range(0, 1f));

			// Dictionary.Add throws if the same child transform is added twice.
			m_snowflakes.Add(flake, new SnowflakeParams(m_speed + Random.Range(-0.5f, 0.5f) * m_randomSpeedDelta));

			
			// Each curve starts flat: the same value at time 0 and at m_time, so a flake that
			// never wraps holds still in the clip.
			m_curvesX.Add(flake.name,new AnimationCurve(new Keyframe[] {new Keyframe( 0f, flake.anchoredPosition.x, 0, 0, 0, 0),new Keyframe( m_time, flake.anchoredPosition.x, 0, 0, 0, 0)}));
			m_curvesY.Add(flake.name, new AnimationCurve(new Keyframe[] { new Keyframe(0f, flake.anchoredPosition.y, 0, 0, 0, 0), new Keyframe(m_time, flake.anchoredPosition.y, 0, 0, 0, 0) }));
			// The fade factor is (y - centerY) / height * 2 + 1, clamped by Lerp. At the center
			// this gives 1, so the flake is opaque. At the bottom edge, centerY - height/2, it
			// gives 0. Anywhere above the center it clamps to 1.
			float alpha =Mathf.Lerp(
				0, 
				1f,
				(flake.anchoredPosition.y  - m_rectTransform.rect.center.y) / m_rectTransform.rect.height*2 +1);
			m_curvesA.Add(flake.name, new AnimationCurve(new Keyframe[] { new Keyframe(0f, alpha, 0, 0, 0, 0), new Keyframe(m_time, alpha, 0, 0, 0, 0) }));
		}
        
    }

    private void Update()
    {
		m_timer += Time.deltaTime;
		foreach (KeyValuePair<RectTransform,SnowflakeParams> kvp in m_snowflakes)
		{
			kvp.Key.Translate(kvp.Value.Speed * Time.deltaTime);
			if (kvp.Key.anchoredPosition.y < m_rectTransform.rect.min.y)
			{
				// Keys the old position 0.01 s before the wrap and the new position at m_timer, so
				// the clip jumps to the top instead of sliding back up across the banner.
				m_curvesX[kvp.Key.name].AddKey(new Keyframe(m_timer-0.01f, kvp.Key.anchoredPosition.x, 0, 0, 0, 0));
				m_curvesY[kvp.Key.name].AddKey(new Keyframe(m_timer-0.01f, kvp.Key.anchoredPosition.y, 0, 0, 0, 0));
				m_curvesA[kvp.Key.name].AddKey(new Keyframe(m_timer-0.01f, kvp.Key.GetComponent<UnityEngine.UI.Image>().color.a, 0, 0, 0, 0));
					
				
				// The x offset undoes the horizontal drift of one cycle; with the zero x speed set
				// in Awake, x stays as it was.
				kvp.Key.anchoredPosition = new Vector2(
					kvp.Key.anchoredPosition.x - kvp.Value.Speed.x * m_time,
					m_rectTransform.rect.max.y);
				
					
				
				// After the jump the flake is reset to full opacity before its new descent is
				// keyed.
				kvp.Key.GetComponent<UnityEngine.UI.MaskableGraphic>().SetAlpha(1);
				
				m_curvesX[kvp.Key.name].AddKey(new Keyframe(m_timer , kvp.Key.anchoredPosition.x, 0, 0, 0, 0));
				m_curvesY[kvp.Key.name].AddKey(new Keyframe(m_timer , kvp.Key.anchoredPosition.y, 0, 0, 0, 0));
				m_curvesA[kvp.Key.name].AddKey(new Keyframe(m_timer , kvp.Key.GetComponent<UnityEngine.UI.Image>().color.a, 0, 0, 0, 0));
			}

			float alpha =Mathf.Lerp(
				0, 
				1f,
				(kvp.Key.anchoredPosition.y  - m_rectTransform.rect.center.y) / m_rectTransform.rect.height*2 +1);
			
			
			
			// A flake below the center whose alpha is still exactly 1 has just crossed the center.
			// This adds one key there per descent, marking where the fade begins.
			if (kvp.Key.anchoredPosition.y < m_rectTransform.rect.center.y)
			{
				if (kvp.Key.GetComponent<UnityEngine.UI.MaskableGraphic>().color.a == 1)
				{
					m_curvesA[kvp.Key.name].AddKey(new Keyframe(m_timer, alpha, 0, 0, 0, 0));
				}
			}
			kvp.Key.GetComponent<UnityEngine.UI.MaskableGraphic>().SetAlpha(alpha);
		}

		// Runs once: after m_time seconds every curve is written into clip 0, targeting each child
		// by name.
		if(m_timer>=m_time && !m_created)
		{
			Animator anim = GetComponent<Animator>();
			foreach (KeyValuePair<RectTransform,SnowflakeParams> kvp in m_snowflakes)
			{
				anim.runtimeAnimatorController.animationClips[0].SetCurve(kvp.Key.name,typeof(RectTransform), "m_AnchoredPosition.x", m_curvesX[kvp.Key.name]);
				anim.runtimeAnimatorController.animationClips[0].SetCurve(kvp.Key.name,typeof(RectTransform), "m_AnchoredPosition.y", m_curvesY[kvp.Key.name]);
				anim.runtimeAnimatorController.animationClips[0].SetCurve(kvp.Key.name,typeof(UnityEngine.UI.Image), "m_Color.a", m_curvesA[kvp.Key.name]);
			}
			m_created = true;
		}
    }

    /// <summary>
    /// Editor context-menu helper that only scatters the children at random positions; it records
    /// no curves.
    /// </summary>
    [ContextMenu("RandomSettingChildren")]
    public void RandomSettingChildren()
    {
        m_rectTransform = (RectTransform)transform;
        for (int i = 0; i < transform.childCount; i++)
        {
			RectTransform flake = transform.GetChild(i).GetComponent<RectTransform>();
            flake.anchoredPosition = new Vector2(
                m_rectTransform.rect.min.x + m_rectTransform.rect.width * Random.Range(0, 1f),
                m_rectTransform.rect.max.y - m_rectTransform.rect.height * Random.Range(0, 1f));
        }
    }
}
