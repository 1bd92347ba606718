/// <summary>
/// Carries the popup's inputs: the FTUEEvent it concerns and the waitForMilestoneAchieveAtDB flag,
/// both fixed by the constructor and exposed only through read-only properties.
/// </summary>
public class GUICommonFTUERewardPopupDataModel : GUIDataModel {
    private FTUEEvent ftueEvent;
    private bool waitForMilestoneAchieveAtDB;

    public GUICommonFTUERewardPopupDataModel (FTUEEvent ftueEvent, bool waitForMilestoneAchieveAtDB) {
        this.ftueEvent = ftueEvent;
        this.waitForMilestoneAchieveAtDB = waitForMilestoneAchieveAtDB;
    }

    public FTUEEvent FtueEvent => ftueEvent;
    public bool WaitForMilestoneAchieveAtDb => waitForMilestoneAchieveAtDB;
}
