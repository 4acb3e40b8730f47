using System;
using Assets.Scripts.Helper;

// The debug switch: with debug texts on, the tiles show their picture's id, category and tags.
public class DebugController : UnitySingleton<DebugController>
{
    private bool m_enableDebugTexts;

    public event Action<bool> OnEnableDebugTexts;

    public bool EnableDebugTexts
    {
        get { return m_enableDebugTexts; }
        set
        {
            m_enableDebugTexts = value;
            OnEnableDebugTexts.SafeInvoke(value);
        }
    }
}
