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

		foreach (var element in m_elements)
		{
			if(element.element == null)
				continue;

			switch (element.buttonEffectType)
			{
				case ButtonEffectType.Color:
					element.element.color = element.activeColor;
					break;
				case ButtonEffectType.HighlightColor:
					element.tempColor = element.element.color;
					element.element.color = element.activeColor;
					break;
				case ButtonEffectType.Sprite:
					((Image)element.element).sprite = element.activeSprite;
					break;
				case ButtonEffectType.OnOff:
					element.element.gameObject.SetActive(false);
					break;
				case ButtonEffectType.OffOn:
					element.element.gameObject.SetActive(true);
					break;
				case ButtonEffectType.SetBold:
					((Text)element.element).fontStyle = FontStyle.Bold;
					break;
			}
		}
	}

	public void ButtonUpHandler()
	{
		if(!enabled)
			return;

		foreach (var element in m_elements)
		{
			if(element.element == null)
				continue;

			switch (element.buttonEffectType)
			{
				case ButtonEffectType.Color:
					element.element.color = element.defaultColor;
					break;
				case ButtonEffectType.HighlightColor:
					element.element.color = element.tempColor;
					break;
				case ButtonEffectType.Sprite:
					((Image)element.element).sprite = element.defaultSprite;
					break;
				case ButtonEffectType.OnOff:
					element.element.gameObject.SetActive(true);
					break;
				case ButtonEffectType.OffOn:
					element.element.gameObject.SetActive(false);
					break;
				case ButtonEffectType.SetBold:
					((Text)element.element).fontStyle = FontStyle.Normal;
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
