/*
 * A payment popup window that looks up its GUIBuildPaymentPopups controller on the parent
 * transform on first access, caches it, and exposes its inherited popupType as an int.
 */
using UnityEngine;

public class GUIBuildPaymentPopup : GUIBasePopupWindow
{
    public bool hideOnPopupShow;

    private GUIBuildPaymentPopups parentController;
    public GUIBuildPaymentPopups ParentController
    {
        get { return parentController ?? (parentController = transform.parent.GetComponent<GUIBuildPaymentPopups>()); }
    }

    public int Type { get { return (int)popupType; } }
}
