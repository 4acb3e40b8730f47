using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TranslatableText : MonoBehaviour
{
	private Text m_text = null; // The UI.Text component on the gameobject.
	private BestFit m_bestFit = null; // The BestFit.cs component on the gameobject.
	[SerializeField] private bool m_autoTranslate = true; // The Translation will be done at Start()

	private void Start()
	{
		// When false, nothing translates until Translate is called by other code.
		if (m_autoTranslate) 
		{
			Translate ();
		}
	}

	public void Translate()
	{
		m_text = GetComponent<Text>();
		m_bestFit = GetComponent<BestFit>();

		m_text.enabled = false;

		// Translate the string with specified key.
		if( m_text.text != string.Empty )
		{
			// The text holds the key; after this it holds the translation, so a second Translate
			// looks up the translated text as a key.
			m_text.text = LocalizationManager.Instance.GetString( m_text.text );
		}
		
		// If we have the BestFit component, ask to refit the string to its new size
		if( m_bestFit != null )
		{
			m_bestFit.Refit();
		}

		m_text.enabled = true;

		// Detecting if we should use ContentSizeFitter in order to call SetLayoutHorizontal
		ContentSizeFitter contentSizeFitter = GetComponent<ContentSizeFitter>();
		if( contentSizeFitter != null )
		{
			contentSizeFitter.SetLayoutHorizontal();
		}
	}
}
