using System;
using Assets.Scripts.Helper;
using UnityEngine;

// The device's native alert dialogs. The dialog is asked of the plugin's Java class; the answer comes back as the
// native message OnDialogResult to this object (named "DialogToolWrapper"): "1" for the confirm button, "0" otherwise.
public class DialogToolWrapper : UnitySingleton<DialogToolWrapper>
{
    private const string PluginClass = "com.my.DialogToolWrapper";

    private Action<bool> m_callback;

    public static void ShowNoInternetDialog()
    {
        Instance.Show("no_internet_title", "no_internet_message", "ok", null, null);
    }

    public static void ShowDeleteDialog(Action<bool> confirmed)
    {
        Instance.Show("delete_title", "delete_message", "delete", "cancel", confirmed);
    }

    // A dialog without a cancel key has one button.
    private void Show(string title, string message, string confirm, string cancel, Action<bool> callback)
    {
        m_callback = callback;
        LocalizationManager localization = LocalizationManager.Instance;
        using (var plugin = new AndroidJavaClass(PluginClass))
        {
            plugin.CallStatic("showDialog", name, "OnDialogResult", localization.GetString(title), localization.GetString(message),
                localization.GetString(confirm), cancel == null ? null : localization.GetString(cancel));
        }
    }

    // Native message: "1" when the confirm button was pressed.
    private void OnDialogResult(string result)
    {
        Action<bool> callback = m_callback;
        m_callback = null;
        callback.SafeInvoke(result == "1");
    }
}
