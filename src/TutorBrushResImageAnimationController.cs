/*
 * Drives a tutorial brush animation on a small image, where animation events either restore the
 * image or paint single pixels in one fixed color. Awake stores the authored texture and calls
 * ResetTexture. ResetTexture builds an editable copy and gives the main and loupe images the same
 * sprite, so each painted pixel shows in both.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorBrushResImageAnimationController : MonoBehaviour
{
	[SerializeField]
	Image m_resImage;
	[SerializeField]
	Image m_loupeResImage;

	Texture2D m_startTex;
	void Awake()
	{

		// Read before the first reset, while the sprite still holds the authored texture; that
		// texture must be readable for GetPixels.
		m_startTex = m_resImage.sprite.texture;
		ResetTexture ();
	}

	public void ResetTexture()
	{
		// The copy made by the previous reset goes; the authored texture stays.
		if (m_resImage.sprite != null && m_resImage.sprite.texture != m_startTex)
		{
			Destroy (m_resImage.sprite.texture);
			Destroy (m_resImage.sprite);
		}
		// A separate copy lets SetPixel calls change the image without touching the authored
		// asset; point filtering keeps single pixels from blurring.
		Texture2D copy = new Texture2D (m_startTex.width, m_startTex.height, TextureFormat.ARGB32, false);
		copy.filterMode = FilterMode.Point;
		copy.SetPixels (m_startTex.GetPixels ());
		copy.Apply ();
		m_resImage.sprite = Sprite.Create (copy, new Rect (0, 0, m_startTex.width, m_startTex.height), new Vector2 (0.5f, 0.5f));
		m_loupeResImage.sprite = m_resImage.sprite;
	}

	public void AnimationEventHandler(int index)
	{
		// Indices 0 to 8 paint fixed coordinates, -1 restores the copy, and any other index only
		// re-applies the texture.
		switch (index)
		{
		case -1:
			ResetTexture ();
			break;

		case 0:
			m_resImage.sprite.texture.SetPixel (14, 14, new Color(174/255f, 204/255f, 85/255f));
			break;
		case 1:
			m_resImage.sprite.texture.SetPixel (14, 13, new Color(174/255f, 204/255f, 85/255f));
			break;
		case 2:
			m_resImage.sprite.texture.SetPixel (14, 12, new Color(174/255f, 204/255f, 85/255f));
			break;
		case 3:
			m_resImage.sprite.texture.SetPixel (14, 11, new Color(174/255f, 204/255f, 85/255f));
			break;
		case 4:
			m_resImage.sprite.texture.SetPixel (14, 10, new Color(174/255f, 204/255f, 85/255f));
			break;
		case 5:
			m_resImage.sprite.texture.SetPixel (14, 9, new Color(174/255f, 204/255f, 85/255f));
			break;
		case 6:
			m_resImage.sprite.texture.SetPixel (15, 11, new Color(174/255f, 204/255f, 85/255f));
			break;
		case 7:
			m_resImage.sprite.texture.SetPixel (13, 12, new Color(174/255f, 204/255f, 85/255f));
			break;
		case 8:
			m_resImage.sprite.texture.SetPixel (13, 13, new Color(174/255f, 204/255f, 85/255f));
			break;
		}

		m_resImage.sprite.texture.Apply ();
	}

}
