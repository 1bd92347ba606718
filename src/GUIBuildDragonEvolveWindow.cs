using UnityEngine;
using UnityEngine.UI;




using Core;
using Core.Enums;

using Foundation;

/// <summary>
/// Popup shown during evolution. Closing it turns off the evolve camera and clears the finish flag
/// on the dragon animator.
/// </summary>
public class GUIBuildDragonEvolveWindow : GUIBasePopupWindow{

    private string description;
    public string Description
    {
        get { return description; }
        set { description = value; NotifyProperty("Description", Description); }
    }

    private Camera dragonEvolveCamera;

	private bool enabledOkButton;
	public bool EnabledOkButton
	{
		get{ return enabledOkButton; }
		set{ enabledOkButton = value; NotifyProperty("EnabledOkButton", (object)EnabledOkButton); }
	}

    /// <summary>
    /// Shows the dragon evolve start.
    /// </summary>
    /// <param name="stage">Stage is the stage that will the dragon evolve to (look at switch).</param>
    public void ShowDragonEvolveStart(int stage, Camera dragonCamera)
    {
		dragonEvolveCamera = dragonCamera;
		EnabledOkButton = true; // enable the X ehich will hide the popup on evolution end

        Show();
        // Stages 3 and 4 put a localized stage description into their text. Stages 0 and 1 only
        // log an error and leave the last Description in place.
        switch (stage)
        {
            case 0:
                Debug.LogError("There shouldn't be guardian at stage 0 in ShowDragonEvolveStart in DragonEvolveWindow", this);
                break;
            // Evolve to stage 1: shouldn't happen. Stage 1 is an egg stage.
            case 1:
                Debug.LogError("Evolve to stage 1: shouldn't happen. Stage 1 is an egg stage. ShowDragonEvolveStart in DragonEvolveWindow", this);
                break;
            // Evolve to stage 2
            case 2:
                Description = LocalizationService.Instance.Get("GUARDIAN_EVOLVE_DESCRIPTION_STAGE_2");
                break;
            // Evolve to stage 3
            case 3:
                Description = string.Format(LocalizationService.Instance.Get("GUARDIAN_EVOLVE_DESCRIPTION_STAGE_3"), LocalizationService.Instance.Get("DRAGON_EVOLVE_DESCRIPTION_DRAGON_STAGE_" + stage));
                break;
            // Evolve to stage 4
            case 4:
                Description = string.Format(LocalizationService.Instance.Get("GUARDIAN_EVOLVE_DESCRIPTION_STAGE_4"), LocalizationService.Instance.Get("DRAGON_EVOLVE_DESCRIPTION_DRAGON_STAGE_" + stage));
                break;
        }
    }

    public void ShowDragonEvolveFinish()
    {
		EnabledOkButton = true;
    }

	public void OnOkClicked()
	{
		if(!EnabledOkButton)return;

		// Reaching stage 2 opens the rename popup before this window hides.
		if(User.LocalUser.Dragons[User.LocalUser.UsedDragon].stage == 2)	// if new evolved stage is 2(ELDER)
		{
			GUIBuild.instance.changeDragonNamePopup.Show();
		}

		Hide();
	}

	/// <summary>
	/// Resets the animator flag and turns off the camera that was passed in, so the next evolve
	/// starts clean.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();
        if (DragonView.lastDragonView != null)
            DragonView.lastDragonView.AnimController.SetBool("isFinishEvolving", false);
        if (dragonEvolveCamera != null)
		{
			dragonEvolveCamera.gameObject.SetActive(false);
			dragonEvolveCamera = null;
		}
	}
}
