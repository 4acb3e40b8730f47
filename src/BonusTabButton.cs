/*
 * Empty behaviour for the bonus tab button, since Awake does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusTabButton : MonoBehaviour
{
    private void Awake()
    {
    }
}
