/*
 * Show loads the dialog through ModalFullScreenPanel, stores the optional result callback before
 * calling _Show with the info text, and returns the instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollConfirmDialog : ConfirmDialog
{
    public static ScrollConfirmDialog Show(string info, System.Action<bool> callback = null)
    {
        var instance = ModalFullScreenPanel.LoadInstance<ScrollConfirmDialog>();
        instance.callback = callback;
        instance._Show(info);

        return instance;
    }
}
