/*
 * Button actions that start a LAN (true) or online (false) server through NewWorkbookManager and
 * then tint the button icon with a fixed color.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateRoomButton : MonoBehaviour {
    [SerializeField] private Image buttonIcon;

    public void CreateLocal()
    {
        NewWorkbookManager.Instance.StartServer(true);
        buttonIcon.color = new Color(0.28f, 0.86f, 0.3f, 1f);
    }

    public void CreateOnline()
    {
        NewWorkbookManager.Instance.StartServer(false);
        buttonIcon.color = new Color(0.28f, 0.86f, 0.3f, 1f);
    }
}
