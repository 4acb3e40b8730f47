using System;
using System.Linq;
using Assets.Scripts.Helper;
using UnityEngine;

// The device's native action sheet. The sheet is asked of the plugin's Java class; the user's choice comes back as
// the native message OnActionSheetResult to this object (named "ActionSheetWrapper") with the ActionSheetResult number.
public class ActionSheetWrapper : UnitySingleton<ActionSheetWrapper>
{
    private const string PluginClass = "com.my.ActionSheetWrapper";

    private Action<ActionSheetResult> m_callback;

    public static void ShowSavedWorkActionSheet(Action<ActionSheetResult> callback)
    {
        Instance.Show(callback, ActionSheetResult.Continue, ActionSheetResult.Restart, ActionSheetResult.Delete);
    }

    // A photo with no save has no progress to restart.
    public static void ShowEmptyPhotoActionSheet(Action<ActionSheetResult> callback)
    {
        Instance.Show(callback, ActionSheetResult.Continue, ActionSheetResult.Delete);
    }

    public static void ShowImagePreviewActionSheet(Action<ActionSheetResult> callback)
    {
        Instance.Show(callback, ActionSheetResult.Continue, ActionSheetResult.New);
    }

    // Cancel is always the last button; a newer sheet replaces an unanswered one.
    private void Show(Action<ActionSheetResult> callback, params ActionSheetResult[] options)
    {
        m_callback = callback;
        options = options.Concat(new[] { ActionSheetResult.Cancel }).ToArray();
        string[] labels = options.Select(o => LocalizationManager.Instance.GetString("action_" + o.ToString().ToLower())).ToArray();
        int[] results = options.Select(o => (int)o).ToArray();
        using (var plugin = new AndroidJavaClass(PluginClass))
        {
            plugin.CallStatic("showActionSheet", name, "OnActionSheetResult", labels, results);
        }
    }

    // Native message: the chosen ActionSheetResult as a number; anything else counts as Cancel.
    private void OnActionSheetResult(string result)
    {
        int value;
        Action<ActionSheetResult> callback = m_callback;
        m_callback = null;
        callback.SafeInvoke(int.TryParse(result, out value) && Enum.IsDefined(typeof(ActionSheetResult), value)
            ? (ActionSheetResult)value : ActionSheetResult.Cancel);
    }
}
