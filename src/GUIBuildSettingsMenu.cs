/*
 * Drives the settings screen: a mobile settings panel, an About view, a support view, and a legal
 * view that shows either the privacy policy or the terms of service. Awake picks the
 * MobileSettingsPanel child as the current panel and hides the other panels. ShowPanel switches
 * views by clearing every visibility flag and then setting the one that applies. The LoadLegalText
 * coroutine fills the legal view: it splits the chosen TextAsset into chunks and writes them one
 * per text component over several frames while the loading throbber stays up. Exit offers to save
 * changed settings before hiding everything.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Foundation;

public class GUIBuildSettingsMenu : GUIBuildViewModel
{
	/// <summary>
	/// The separator that splits a legal TextAsset into chunks, one chunk per text component.
	/// </summary>
	const string textSplitSequence = "*^*";
	enum PanelType
	{
		None,
		CurrentSettings,
		About,
		PrivacyPolicy,
		TermsOfService,
		Support
	}

	bool isSupportPanelVisible;
	/// <summary>
	/// Each visibility setter calls NotifyProperty with its own name and the new value, even when
	/// the value is unchanged.
	/// </summary>
	public bool IsSupportPanelVisible {
		get {
			return isSupportPanelVisible;
		}
		set {
			isSupportPanelVisible = value;
			NotifyProperty ("IsSupportPanelVisible", IsSupportPanelVisible);
		}
	}

	bool isAboutPanelVisible;
	public bool IsAboutPanelVisible {
		get {
			return isAboutPanelVisible;
		}
		set {
			isAboutPanelVisible = value;
			NotifyProperty ("IsAboutPanelVisible", IsAboutPanelVisible);
		}
	}

	bool isToSPanelVisible;
	public bool IsToSPanelVisible {
		get {
			return isToSPanelVisible;
		}
		set {
			isToSPanelVisible = value;
			NotifyProperty ("IsToSPanelVisible", IsToSPanelVisible);
		}
	}

	bool areTabsVisible = true;
	public bool AreTabsVisible {
		get {
			return areTabsVisible;
		}
		set {
			areTabsVisible = value;
			NotifyProperty ("AreTabsVisible", AreTabsVisible);
		}
	}

	/// <summary>
	/// Replaced in Awake by the SettingsPanel components found among the children.
	/// </summary>
	List<SettingsPanel> settingsPanels = new List<SettingsPanel> ();

	#region legal texts
	public TextAsset privacyPolicyAsset;
	public TextAsset termsOfServiceAsset;
	/// <summary>
	/// Each array needs at least as many entries as its document has chunks, because LoadLegalText
	/// indexes the array by chunk position.
	/// </summary>
	public TMPro.TextMeshProUGUI[] tosPanels = new TMPro.TextMeshProUGUI[0];
	public TMPro.TextMeshProUGUI[] ppPanels = new TMPro.TextMeshProUGUI[0];
	public GameObject tosParent;
	public GameObject ppParent;
	public RectTransform tosScrollContent;
	public StatesGroupProButton tosButtonsGroup;
	/// <summary>
	/// A shared delay that spaces out the writing of chunks, one chunk every 0.1 s.
	/// </summary>
	WaitForSeconds wait = new WaitForSeconds (0.1f);
	bool tosLoaded = false;
	bool ppLoaded = false;
	/// <summary>
	/// Fixed heights applied to the scroll content when each document is shown.
	/// </summary>
	const int tosScrollContentHeightForPP = 16940;
	const int tosScrollContentHeightForToS = 24485;
	#endregion

	#region private variables
	string[] privacyPolicyTextCache;
	string[] termsOfServiceTextCache;
	PanelType currentPanelType;
	SettingsPanel currentSettingsPanel;
	bool isIntialized;
	#endregion

	public override void Show ()
	{
		base.Show ();

		if (!isIntialized) {
			currentSettingsPanel.Initialize ();
		}

		ShowPanel (PanelType.CurrentSettings);
	}

	public void Exit ()
	{
		// When CheckChanges reports edits, the popup's first callback saves, then hides once
		// CheckServerChange calls back. The second callback cancels the changes and hides. With no
		// edits, the menu hides at once.
		if (currentSettingsPanel.CheckChanges ()) {
			PopupWindow.instance.ShowPopup (PopupCase.SaveSettings, null, () => {
				currentSettingsPanel.SaveChanges ();
				currentSettingsPanel.CheckServerChange (HideAll);
				}, () => {
				currentSettingsPanel.CancelChanges (HideAll);
				});
		} else {
			HideAll ();
		}
	}

	protected override void Awake ()
	{
		// Only the MobileSettingsPanel child stays active and becomes the current panel.
		settingsPanels = new List<SettingsPanel> (GetComponentsInChildren<SettingsPanel> ());
		currentSettingsPanel = settingsPanels.Find ((SettingsPanel settingPanel) => {
			return settingPanel is MobileSettingsPanel;
		});

		foreach (var settingsPanel in settingsPanels) {
			settingsPanel.gameObject.SetActive (settingsPanel == currentSettingsPanel);
		}
	}

	#region private methods

	void ShowPanel (PanelType panelType)
	{
		// The settings panel is hidden for every other view. The CurrentSettings case shows it
		// again below.
		if (panelType != PanelType.CurrentSettings) {
			if (currentSettingsPanel.IsVisible) {
				currentSettingsPanel.Hide ();
			}
		}

		// All flags are cleared first so that only the chosen view stays visible.
		IsAboutPanelVisible = false;
		IsToSPanelVisible = false;
		IsSupportPanelVisible = false;
		AreTabsVisible = false;

		switch (panelType) {
		case PanelType.CurrentSettings:
			currentSettingsPanel.Show ();
			AreTabsVisible = true;
			currentPanelType = panelType;
			break;
		case PanelType.About:
			IsAboutPanelVisible = true;
			currentPanelType = panelType;
			break;
		case PanelType.PrivacyPolicy:
			// Both legal documents share the ToS view. currentPanelType is set by the coroutine
			// only after the text has been written.
			IsToSPanelVisible = true;
			StartCoroutine (LoadLegalText (panelType));
			break;
		case PanelType.TermsOfService:
			IsToSPanelVisible = true;
			StartCoroutine (LoadLegalText (panelType));
			break;
		case PanelType.Support:
			IsSupportPanelVisible = true;
			currentPanelType = panelType;
			break;
		default:
			Debug.LogError ("Unknown PanelType: " + panelType);
			currentSettingsPanel.Show ();
			AreTabsVisible = true;
			currentPanelType = PanelType.CurrentSettings;
			break;
		}
	}

	IEnumerator LoadLegalText (PanelType panelType)
	{
		// Reopening the document already shown leaves it as it is.
		if (panelType == currentPanelType)
			yield break;

		// Moves the scroll content to y 0 before the new document is laid out.
		var pos = (Vector2)tosScrollContent.position;
		pos.y = 0;
		tosScrollContent.position = pos;

		EnableToSSection (panelType);
		TextAsset properAsset = null;
		switch (panelType) {
		case PanelType.PrivacyPolicy:
			properAsset = privacyPolicyAsset;
			tosScrollContent.sizeDelta = new Vector2 (tosScrollContent.sizeDelta.x, tosScrollContentHeightForPP);
			break;
		case PanelType.TermsOfService:
			properAsset = termsOfServiceAsset;
			tosScrollContent.sizeDelta = new Vector2 (tosScrollContent.sizeDelta.x, tosScrollContentHeightForToS);
			break;
		default:
			Debug.LogError ("There is no TextAsset for PanelType: " + panelType);
			break;
		}

		if (properAsset == null)
			yield break;

		// Waits a frame before and after raising the throbber. The lambda captures
		// doRemoveThrobber, so setting it later in this coroutine lowers the throbber.
		yield return null;

		bool doRemoveThrobber = false;
		LoadingThrobber.instance.WaitFor (() => doRemoveThrobber);

		yield return null;

		#region cutting legal documents
		string[] properCache = null;
		TMPro.TextMeshProUGUI[] properPanelsSet = null;
		switch (panelType) {
		case PanelType.PrivacyPolicy:
			properCache = privacyPolicyTextCache;
			properPanelsSet = ppPanels;
			// Highlights tab button 0 for the privacy policy and button 1 for the terms of
			// service.
			tosButtonsGroup.SelectButton (0);
			break;
		case PanelType.TermsOfService:
			properCache = termsOfServiceTextCache;
			properPanelsSet = tosPanels;
			tosButtonsGroup.SelectButton (1);
			break;
		default:
			Debug.LogError ("There is no proper cache for PanelType: " + panelType);
			break;
		}

		if (properCache == null) {
			// Empty pieces between separators are dropped, e.g. "A*^**^*B" gives two chunks, A and
			// B.
			properCache = properAsset.text.Split (new string[]{ textSplitSequence }, StringSplitOptions.RemoveEmptyEntries);
		}
		#endregion

		// When a document was written before, its panels keep their text and are only reactivated.
		bool isLoaded = IsLoaded (panelType);

		if (properCache != null && properCache.Length > 0 && properPanelsSet != null && properPanelsSet.Length > 0) {
			for (int i = 0; i < properCache.Length; i++) {
				properPanelsSet [i].gameObject.SetActive (true);

				if (!isLoaded) {
					properPanelsSet [i].text = properCache [i];
				}

				// Yielding after each chunk spreads the work over time, e.g. 12 chunks take about
				// 1.2 s.
				yield return wait;
			}

			// The document is marked loaded and the throbber released only after every chunk has
			// been shown.
			currentPanelType = panelType;
			SetLoaded (panelType, true);
			doRemoveThrobber = true;
		}
	}

	void EnableToSSection (PanelType type)
	{
		// Only the two legal views switch sections. Other types leave them unchanged.
		if (type != PanelType.PrivacyPolicy && type != PanelType.TermsOfService)
			return;
		
		TMPro.TextMeshProUGUI[] pPanels;
		TMPro.TextMeshProUGUI[] dPanels;
		if (type == PanelType.PrivacyPolicy) {
			ppParent.SetActive (true);
			tosParent.SetActive (false);
			pPanels = ppPanels;
			dPanels = tosPanels;
		} else {
			ppParent.SetActive (false);
			tosParent.SetActive (true);
			pPanels = tosPanels;
			dPanels = ppPanels;
		}

		// When both arrays have entries, every panel of the other document is hidden and only the
		// first panel of the chosen one is shown. Its remaining panels are activated chunk by
		// chunk by LoadLegalText.
		if (dPanels != null && dPanels.Length > 0) {
			if (pPanels != null && pPanels.Length > 0) {
				foreach (var panel in dPanels) {
					panel.gameObject.SetActive (false);
				}
				pPanels [0].gameObject.SetActive (true);
			}
		}
	}

	/// <summary>
	/// A per-document flag, so that text is assigned only once. Any other type counts as not
	/// loaded.
	/// </summary>
	bool IsLoaded (PanelType type)
	{
		if (type == PanelType.PrivacyPolicy) {
			return ppLoaded;
		} else if (type == PanelType.TermsOfService) {
			return tosLoaded;
		} else {
			return false;
		}
	}

	void SetLoaded (PanelType type, bool isLoaded)
	{
		if (type == PanelType.PrivacyPolicy) {
			ppLoaded = isLoaded;
		} else if (type == PanelType.TermsOfService) {
			tosLoaded = isLoaded;
		}
	}

	#endregion

	#region actions bound with GUI elements

	public void OnSettingsButtonClicked ()
	{
		ShowPanel (PanelType.CurrentSettings);
	}

	public void OnSupportButtonClicked ()
	{
		// Opens the customer support manager's plate rather than calling ShowPanel with Support.
		PersistentSingleton<CustomerSupportManager>.instance.ShowPlate ();
	}

	public void OnAboutButtonClick ()
	{
		ShowPanel (PanelType.About);
	}

	public void OnPPAndToSButtonClick ()
	{
		// The combined legal button opens the legal view on the privacy policy.
		ShowPanel (PanelType.PrivacyPolicy);
	}

	public void OnPrivacyPolicyButtonClick ()
	{
		// Opens a bundled HTML file in the in-app browser with a localized back button and title,
		// and without the URL as the page title.
		InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions ();
		options.displayURLAsPageTitle = false;
		options.backButtonText = LocalizationService.Instance.Get ("BUTTON_BACK");
		options.pageTitle = LocalizationService.Instance.Get ("SETTINGS_PRIVACY_POLICY");
		InAppBrowser.OpenLocalFile ("PP_18_5_17.htm", options);
	}

	public void OnTermsOfServiceButtonClick ()
	{
		InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions ();
		options.displayURLAsPageTitle = false;
		options.backButtonText = LocalizationService.Instance.Get ("BUTTON_BACK");
		options.pageTitle = LocalizationService.Instance.Get ("SETTINGS_TERMS_OF_SERVICE");
		InAppBrowser.OpenLocalFile ("TOS_18_5_17.htm", options);
	}
	#endregion
}
