/*
 * Moves its object to the end of its parent's children on Awake and exposes a serialized sibling
 * index for reading.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomVerticalLayoutGroupElement : MonoBehaviour
{
    [SerializeField]
    private int m_siblingIndex;
    public int SiblingIndex { get { return m_siblingIndex; } }

    private void Awake()
    {
        transform.SetAsLastSibling();
    }                               
}
