using UnityEngine;
using System;

public class LocalizationManager {
	
	private static LocalizationManager s_instance;
	
	public static LocalizationManager Instance {
		get {
			// Created on first access with no table loaded; Init must still be called before
			// lookups return translations.
			if( s_instance == null ) {
				s_instance = new LocalizationManager();
			}
			
			return s_instance;
		}
	}
	
	// A System.Action to handle when the Lockit has been updated.
	public Action LockitUpdated;
	
	/// <summary> Returns the current system language. </summary>
    public SystemLanguage CurrentLanguage { get; private set; }

    /// <summary>  Returns the current system locale. </summary>
    public string CurrentLocale { get; private set; }

	/// <summary> Returns the default language for the game. </summary>
	public SystemLanguage DefaultLanguage
	{
		get { return SystemLanguage.English; }
	}

	/// <summary> Returns the default locale for the game. </summary>
    public string DefaultLocale
    {
        get { return "en-US"; }
    }

	/// <summary> Returns true if the LocalizationManager has been initialized. </summary>
	public bool Inited
	{
		// Becomes true only once the GetNewLockit callback has stored a table, not when Init
		// returns.
		get { return m_newLockitInfo != null; }
	}

	/// <summary> NewLockit object to handle Localization. </summary>
	private NewLockitInfo m_newLockitInfo;

	/// <summary> Constructor for the LocalizationManager. </summary>
	public LocalizationManager()
	{
	}

	/// <summary> Initializes the LocalizationManager. </summary>
	public void Init()
	{
		CurrentLanguage = Application.systemLanguage;
        CurrentLocale = SystemToolsWrapper.GetLocale();

        // Request the newLockit Information
		DataManager.Instance.GetNewLockit(
        (m_newLockitInfo != null), 
        delegate (NewLockitInfo lockitInfo) {
				m_newLockitInfo = lockitInfo;
				// Listeners run after the table is stored, so they can call GetString right away.
				SystemExtends.SafeInvoke(LockitUpdated);
		    });
	}

	// Returns the localized string for the specified string key.
	public string GetString(string key)
	{
		try
		{
			// Only CR and LF are stripped, not spaces: "TITLE\r\n" becomes "TITLE".
			key = key.Trim('\r', '\n');
			return m_newLockitInfo[key, null].Trim('\r', '\n');
		}
		catch(Exception ex)
		{
			Debug.LogError(ex.Message);
			return key;
		}
	}

	// Returns the localized string for the specified string key in the specified locale.
	public string GetStringForLocale(string key, string locale)
	{
		try
		{
			key = key.Trim('\r', '\n');
			return m_newLockitInfo[key, locale].Trim('\r', '\n');
		}
		catch(Exception ex)
		{
			Debug.LogError(ex.Message);
			return key;
		}
	}
}
