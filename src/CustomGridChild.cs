/*
 * Holds a grid slot index; -1 means not placed.
 */
using UnityEngine;

public class CustomGridChild : MonoBehaviour
{
    [SerializeField]
    private int m_index = -1;

    public int Index
    {
        get { return m_index; }
        set
        {
            m_index = value;
        }
    }
}
