/*
 * Applies press feedback to a list of UI graphics. The down and up handlers are public so event
 * hooks, such as the required EventTrigger, can call them. For each entry they switch between the
 * active look and the resting look by color, sprite, active state or bold text. HighlightColor
 * entries save the current color on down and restore it on up, so the two calls are meant to come
 * in pairs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(EventTrigger))]
public partial class ButtonEffectComponent : MonoBehaviour
{
	[SerializeField] List<ButtonEffect> m_elements;

	public void ButtonDownHandler()
	{
		if(!enabled)
			return;

		foreach (var effect in m_elements)
		{
			if(effect.element == null)
				continue;

			switch (effect.buttonEffectType)
			{
				case ButtonEffectType.Color:
					effect.element.color = effect.activeColor;
					break;
				case ButtonEffectType.HighlightColor:
					// Stores the color in use before highlighting, so ButtonUpHandler restores
					// that color rather than a fixed default; an up without a prior down restores
					// whatever tempColor already held.
					effect.tempColor = effect.element.color;
					effect.element.color = effect.activeColor;
					break;
				case ButtonEffectType.Sprite:
					((Image)effect.element).sprite = effect.activeSprite;
					break;
				case ButtonEffectType.OnOff:
					// OnOff hides the element while pressed and shows it on release; OffOn does
					// the reverse.
					effect.element.gameObject.SetActive(false);
					break;
				case ButtonEffectType.OffOn:
					effect.element.gameObject.SetActive(true);
					break;
				case ButtonEffectType.SetBold:
					((Text)effect.element).fontStyle = FontStyle.Bold;
					break;
			}
		}
	}

	public void ButtonUpHandler()
	{
		if(!enabled)
			return;

		foreach (var effect in m_elements)
		{
			if(effect.element == null)
				continue;

			switch (effect.buttonEffectType)
			{
				case ButtonEffectType.Color:
					effect.element.color = effect.defaultColor;
					break;
				case ButtonEffectType.HighlightColor:
					effect.element.color = effect.tempColor;
					break;
				case ButtonEffectType.Sprite:
					((Image)effect.element).sprite = effect.defaultSprite;
					break;
				case ButtonEffectType.OnOff:
					effect.element.gameObject.SetActive(true);
					break;
				case ButtonEffectType.OffOn:
					effect.element.gameObject.SetActive(false);
					break;
				case ButtonEffectType.SetBold:
					((Text)effect.element).fontStyle = FontStyle.Normal;
					break;
			}
		}
	}
}

[System.Serializable]
public partial class ButtonEffect
{
	public MaskableGraphic element;
	public Sprite defaultSprite;
	public Sprite activeSprite;
	public ButtonEffectType buttonEffectType = ButtonEffectType.Color;
}
