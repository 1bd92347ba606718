/*
 * Bundles ChestParameters with a callback for GUI use; the constructor stores both as given and
 * exposes them read-only.
 */
using UnityEngine;

public class GUICommonChestOpeningSummaryDataModel : GUIDataModel
{
    private System.Action onHideAction;
    private ChestParameters chestParameters;

    public GUICommonChestOpeningSummaryDataModel(ChestParameters chestParameters, System.Action onHideAction)
    {
        this.chestParameters = chestParameters;
        this.onHideAction = onHideAction;
    }

    /// <summary>
    /// The constructor does not check for null, so callers must handle a null action before
    /// invoking it.
    /// </summary>
    public System.Action OnHideAction { get { return onHideAction; } }
    public ChestParameters ChestParameters { get { return chestParameters; } }
}
