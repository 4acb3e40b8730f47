/*
 * Hides its own game object as soon as the component awakes.
 */
using UnityEngine;

public class CheatButton : MonoBehaviour
{
    private void Awake()
    {
        gameObject.SetActive(false);
    }
}
