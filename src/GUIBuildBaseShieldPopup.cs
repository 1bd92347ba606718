/*
 * Popup explaining the base shield. On Show it formats a localized description with the shield
 * duration from game settings and records in player prefs that the popup was shown. Prepare stores
 * the model, but the text does not use it.
 */
using System;
using Core;
using Core.InitData;
using Foundation;

public class GUIBuildBaseShieldPopup : GUIBasePopupWindow
{
    private DateTime expirationDate;

    private GUIDataModel dataModel;

    private const string DESCRIPTION_LOCALIZATION_KEY = "BASE_SHIELD_POPUP_DESC";

    private const string TITLE_LOCALIZATION_KEY = "BASE_SHIELD_POPUP_TITLE";

    #region ViewModelProperties

    private string descriptionText;

    public string DescriptionText
    {
        get {return descriptionText; }
        set
        {
            descriptionText = value;
            NotifyProperty("DescriptionText", DescriptionText);
        }
    }

    #endregion

    public override void Init(GUIViewModel parent)
    {
        if (isInited)
            return;

        isInited = true;
    }

    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);

        this.dataModel = dataModel;
    }

    public override void Show()
    {
        base.Show();
        UpdateView();
    }

    public override void UpdateView()
	{
		float shieldTimeInSeconds = PersistentSingleton<InitDataManager>.instance.GameSettings.shieldTimeAfterBaseDestroy3starsAndChestSteal;

		// Only the Hours component is used, so a 26-hour shield shows 2 and minutes are dropped.
		TimeSpan temporaryTime = TimeSpan.FromSeconds(shieldTimeInSeconds);
		string hours = temporaryTime.Hours.ToString();

        string text = LocalizationService.Instance.Get(DESCRIPTION_LOCALIZATION_KEY);
        DescriptionText = String.Format(text, hours);

        // The flag is written and saved on every UpdateView.
        PlayerPrefsManager.SetInt("baseShieldPopupShown", 1);
        PlayerPrefsManager.Save();
    }
}
