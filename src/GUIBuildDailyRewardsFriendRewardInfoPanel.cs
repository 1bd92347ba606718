/*
 * List row for one friend reward tier. Init stores the entry, UpdateView writes its multiplier and
 * friend count, and Recycle blanks both labels for reuse.
 */
using UIPro;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIBuildDailyRewardsFriendRewardInfoPanel : ProListElement
{
    public TextMeshProUGUI multiplierText;
    public TextMeshProUGUI friendsNumberText;

    private GUIBuildDailyRewardsFriendRewardInfo model;

    public GUIBuildDailyRewardsFriendRewardInfo Model
    {
        get { return model; }
    }

    public void Init(GUIBuildDailyRewardsFriendRewardInfo newModel)
    {
        model = newModel;
    }

    public override void UpdateView()
    {
        // A multiplier of 3 is shown as "x3".
        multiplierText.text = string.Format("x{0}", model.multiplier);

        friendsNumberText.text = model.friendsNumber.ToString();
    }

    public override void Dispose()
    {
        base.Dispose();

        model = null;
    }

    public override void Recycle()
    {
        base.Recycle();

        multiplierText.text = string.Empty;

        friendsNumberText.text = string.Empty;
    }
}
