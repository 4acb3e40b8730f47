using UnityEngine;

/// <summary>
/// The game's sounds. There is no sound device here, so a click plays nothing.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager s_instance;

    public static AudioManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new GameObject("AudioManager").AddComponent<AudioManager>();
            }
            return s_instance;
        }
    }

    public void PlayClick()
    {
    }
}
