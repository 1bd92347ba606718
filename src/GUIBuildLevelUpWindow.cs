/*
 * Level-up popup. Prepare stores a GUIBuildLevelUpWindowDataModel, and Show or UpdateView turns it
 * into the background alpha, the level label and a message that gains a base-level line when the
 * base level rose. Dispose drops the model, so UpdateView does nothing until Prepare runs again.
 */
using UIPro;
using UnityEngine;
using Foundation;


public class GUIBuildLevelUpWindow : GUIBasePopupWindow
{
	private const string USER_LEVEL_UP_KEY = "LEVEL_UP_USER";

	private const string BASE_LEVEL_UP_KEY = "LEVEL_UP_BASE";

	[SerializeField]
	private ProImage bgImage;

	private GUIBuildLevelUpWindowDataModel dataModel;

	private string currentLevelLabel;

	private string mainMessage;

	public string CurrentLevelLabel
	{
		get
		{
			return currentLevelLabel;
		}
		set
		{
			currentLevelLabel = value;
			NotifyProperty("CurrentLevelLabel", CurrentLevelLabel);
		}
	}

	public string MainMessage
	{
		get
		{
			return mainMessage;
		}
		set
		{
			mainMessage = value;
			NotifyProperty("MainMessage", MainMessage);
		}
	}

	public override void Init(GUIViewModel parent)
	{
		if (isInited)
		{
			return;
		}
		isInited = true;
	}

	public override void Prepare(GUIDataModel dataModel)
	{
		base.Prepare(dataModel);
		// Other data model types are ignored and the previous model is kept.
		if (dataModel is GUIBuildLevelUpWindowDataModel)
		{
			this.dataModel = dataModel as GUIBuildLevelUpWindowDataModel;
		}
	}

	public override void Show()
	{
		base.Show();
		UpdateView();
	}

	public override void UpdateView()
	{
		if (dataModel == null)
		{
			return;
		}
		Color color = bgImage.color;
		color.a = dataModel.TargetAlpha;
		bgImage.color = color;
		string message = string.Empty;
		string userLevelFormat = LocalizationService.Instance.Get(USER_LEVEL_UP_KEY);
		message = string.Format(userLevelFormat, dataModel.CurrUserLevel);
		if (dataModel.BaseLevelChanged)
		{
			string baseLevelFormat = LocalizationService.Instance.Get(BASE_LEVEL_UP_KEY);
			// The base line is appended after a newline, so the message has two lines only when
			// BaseLevelChanged is true.
			message = message + "\n" + string.Format(baseLevelFormat, dataModel.CurrBaseLevel);
		}
		CurrentLevelLabel = dataModel.CurrUserLevel.ToString();
		MainMessage = message;
	}

	public override void Dispose()
	{
		base.Dispose();
		dataModel = null;
	}

	public void OnOKButtonClick()
	{
		// The preference is set to 0 only when the key already exists; a missing key stays
		// missing.
		if (PlayerPrefsManager.HasKey("showLevelUpWindow"))
		{
			PlayerPrefsManager.SetInt("showLevelUpWindow", 0);
			PlayerPrefsManager.Save();
		}
		Hide();
	}
}
