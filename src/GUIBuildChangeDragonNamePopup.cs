/*
 * Popup for choosing the dragon's name. Show loads a per-language list of first names from
 * Resources and fills the input with the current nickname. Accept checks the name for length and
 * profanity, then sends the rename and shows a loading throbber until either backend callback
 * clears the waiting flag. The popup closes only after a successful rename or through Hide once
 * the tutorial is done.
 */
using UnityEngine;
using UIPro;
using System;
using TMPro;
using Foundation.Databinding;

public class GUIBuildChangeDragonNamePopup : GUIBasePopupWindow
{
	[SerializeField] private TMP_InputField inputField = null;
	public RectTransform content = null;
	
	private bool isWaitingForResponse = false;
	
	//Name generation
	private const int minNameLength = 3;
	/// <summary>
	/// Cache of generated-name candidates. It is cleared in TrueHide, so the next Show reloads it
	/// in the current language.
	/// </summary>
	private string[] firstNames = null;
	
	private string inputName = string.Empty;
	
	private bool isNameValid = false;
	public bool IsNameValid
	{
		get {return this.isNameValid;}
		set
		{
			this.isNameValid = value;
			this.NotifyProperty("IsNameValid", IsNameValid); 
		}
	}
	
	public override void Show()
	{
		PrepareNamePools(Foundation.LocalizationService.Instance.Language.Abbreviation);
		
		base.Show();
		
		string dragonName = User.LocalUser.GetCurrentDragon().nickName;
		// Falls back to "Dragon" when the dragon has no nickname.
		this.inputField.text = dragonName.IsNotNullOrEmpty() ? dragonName :  "Dragon";
	}
	
	public override void Hide()
	{
		// Before the tutorial is finished, closing the popup submits the name instead. The popup
		// then closes only if the rename succeeds.
		if (!User.LocalUser.TutorialFinished)
			this.OnAcceptClicked();
		else
			this.TrueHide();
	}
	
	private void TrueHide()
	{
		this.firstNames = null;
			
		base.Hide();
	}
	
	public void OnInputNameChanged(string value)
	{
		this.inputName = value;
		// With minNameLength 3, "Ab" is invalid and "Abe" is valid.
		this.IsNameValid = inputName.Length >= minNameLength;
	}
	
	public void OnAcceptClicked()
	{
		if (this.inputName.Length >= minNameLength)
		{
			if (!PersistentSingleton<ProfanityFilter>.instance.ContainsBannedWord(this.inputName))
			{
				this.isWaitingForResponse = true;
				// The throbber polls this flag. Both OnChangeDragonNameSucceed and
				// OnChangeDragonNameFailed clear it, which ends the wait.
				LoadingThrobber.instance.WaitFor(() => !this.isWaitingForResponse);
				PersistentSingleton<DragonManager>.instance.ChangeGuardianName(this.inputName, OnChangeDragonNameSucceed, OnChangeDragonNameFailed);
			}
			else
			{
				FloatingText.instance.Show("Using offensive language is forbidden!", Color.red);
			}
		}
		else // Invalid name with not enough chars case
		{
			FloatingText.instance.Show("Chosen name is too short!", Color.red);
		}
		
	}
	
	public void OnGenerateClicked()
	{
		if (this.firstNames != null && this.firstNames.Length > 0)
		{
			// The int overload of Random.Range excludes its upper bound, so every index from 0 to
			// Length-1 can be picked.
			string fn = this.firstNames[UnityEngine.Random.Range(0, this.firstNames.Length)];
			this.inputField.text = string.Format("{0}", fn);
		}
		else
		{
			Debug.LogError("Check failed. firstNames != null && firstNames.Length > 0 && surNames != null && surNames.Length > 0");
		}
	}
	
	#region Helpers
	private static string Container(string langAbbrev)
	{
		switch (langAbbrev)
		{
			case "en":
				{
					return "en/";
				}
				
			case "pl":
				{
					return "pl/";
				}
		}
		
		// Any language other than en or pl logs an error and uses the English list.
		Debug.LogError("Unsupported lang=" + langAbbrev);
		return "en/";
	}
	
	private const string rootFolderPath = "Other/NameGeneratorData/";
	private const string firstNameDatabaseFileName = "FirstNameDataBase";
	
	private void PrepareNamePools(string langAbbrev)
	{
		// Loads only once until TrueHide clears the cache.
		if (firstNames != null)
		{
			return;
		}
		
		var containerPath = rootFolderPath + Container(langAbbrev);
		
		var firstNameData = Resources.Load<TextAsset>(containerPath + firstNameDatabaseFileName);
		
		if (firstNameData)
		{
			this.firstNames = firstNameData.text.Split('\n');
			for (int i = 0; i < this.firstNames.Length; i++)
			{
				// Trim also removes a trailing '\r', so files with CRLF line endings give clean
				// names.
				this.firstNames[i] = this.firstNames[i].Trim();
			}
		}
		else
		{
			Debug.LogError("firstNameData not found");
		}
	}
	
	private void OnChangeDragonNameSucceed()
	{
		this.isWaitingForResponse = false;
		
		if (PersistentSingleton<DragonManager>.instance.onDragonNameChange != null)
		{
			// Listeners get the submitted name before the popup closes.
			PersistentSingleton<DragonManager>.instance.onDragonNameChange(inputName);
		}
		
		this.TrueHide();
	}
	
	private void OnChangeDragonNameFailed()
	{
		// The popup stays open so the player can try again.
		FloatingText.instance.Show("Failed to change guardian name!");
		isWaitingForResponse = false;
	}
	
	#endregion
}
