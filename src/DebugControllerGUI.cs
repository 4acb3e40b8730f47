using UnityEngine;

/// <summary>
/// The debug overlay: the last message that the code reports to it, written to the log.
/// </summary>
public class DebugControllerGUI : MonoBehaviour
{
    private static DebugControllerGUI s_instance;
    private string m_message;

    public static DebugControllerGUI Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new GameObject("DebugControllerGUI").AddComponent<DebugControllerGUI>();
            }
            return s_instance;
        }
    }

    public string message
    {
        get { return m_message; }
        set
        {
            m_message = value;
            Debug.Log(value);
        }
    }
}
