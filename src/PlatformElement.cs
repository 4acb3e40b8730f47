/*
 * On Awake, activates target if the current platform is listed; otherwise it deactivates this
 * whole object, which also hides target if it is a child.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlatformElement : MonoBehaviour
{
    [SerializeField]
    private GameObject target;
    [SerializeField]
    private List<RuntimePlatform> platforms;

    void Awake()
    {
        if (platforms.Contains(Application.platform))
        {
            target.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
