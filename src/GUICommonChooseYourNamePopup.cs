/*
 * Popup where the player picks a display name, typed or generated from first-name and surname
 * lists read from Resources for the current language. Lists load on Show and are dropped on Hide,
 * so each opening reloads them in the then-current language. Accepting checks length and the
 * profanity filter, then sends the change to the backend while a loading throbber waits on a flag
 * that both callbacks clear.
 */
using System.Text;
using TMPro;
using UnityEngine;

public class GUICommonChooseYourNamePopup : GUIBasePopupWindow {
    [SerializeField]
    private TMP_InputField inputField;
    private string inputName = string.Empty;

    private bool isWaitingForResponse = false;

    private string[] firstNames;
    private string[] surNames;

    private const string rootFolderPath = "Other/NameGeneratorData/";
    private const string firstNameDatabaseFileName = "FirstNameDataBase";
    private const string surNameDatabaseFileName = "SurNameDataBase";

    /// <summary>
    /// Static variant that always reads the English lists and caches nothing; a missing list
    /// contributes an empty part, so with only surnames found the result is the surname alone, and
    /// with neither it is an empty string.
    /// </summary>
    public static string NonCacheNameRandom() {
        string[] firstNames = null;
        string[] surNames = null;

        string containerName = rootFolderPath + Container("en");
        var f = Resources.Load<TextAsset>(containerName + firstNameDatabaseFileName);
        if (f) {
            firstNames = f.text.Split('\n');
            for (int i = 0; i < firstNames.Length; i++) {
                firstNames[i] = firstNames[i].Trim();
            }
        }

        var sn = Resources.Load<TextAsset>(containerName + surNameDatabaseFileName);
        if (sn) {
            surNames = sn.text.Split('\n');
            for (int i = 0; i < surNames.Length; i++) {
                surNames[i] = surNames[i].Trim();
            }
        }

        // Unity's integer Random.Range excludes its upper bound, so every index stays within the
        // array.
        string firstName = firstNames == null ? string.Empty : firstNames[Random.Range(0, firstNames.Length)];
        string surName = surNames == null ? string.Empty : surNames[Random.Range(0, surNames.Length)];
        return new StringBuilder().Append(firstName).Append(' ').Append(surName).ToString().Trim();
    }

    public override void Show() {
        PrepareNamePools(Foundation.LocalizationService.Instance.Language.Abbreviation);
        base.Show();
    }

    public override void Hide() {
        firstNames = null;
        surNames = null;
        base.Hide();
    }

    public void OnInputNameChanged(string value) {
        inputName = value;
    }

    /// <summary>
    /// Names shorter than four characters, or flagged by the profanity filter, are rejected with a
    /// floating message; otherwise the flag is raised before the request so the throbber's
    /// condition holds until a callback clears it.
    /// </summary>
    public void OnAcceptClicked() {
        if (inputName.Length >= 4) { //name validation
            if (!PersistentSingleton<ProfanityFilter>.instance.ContainsBannedWord(inputName)) {
                isWaitingForResponse = true;
                LoadingThrobber.instance.WaitFor(() => !isWaitingForResponse);
                PersistentSingleton<BackendServices>.instance.ChangeUserName(inputName, OnChangeUserNameSucceed, OnChangeUserNameFailed);
            }
            else {
                FloatingText.instance.Show("Using offensive language is forbidden!", Color.red);
            }
        }
        else {
            FloatingText.instance.Show("Chosen name is too short!", Color.red);
        }
    }

    /// <summary>
    /// Works only after PrepareNamePools filled both lists, which happens in Show; the generated
    /// name replaces the input field text.
    /// </summary>
    public void OnGenerateClicked() {
        if (firstNames != null && firstNames.Length > 0
         && surNames != null && surNames.Length > 0) {
            string result = firstNames[Random.Range(0, firstNames.Length)] + " " + surNames[Random.Range(0, surNames.Length)];
            inputField.text = result;
        }
        else {
            Debug.LogError("Check failed. firstNames != null && firstNames.Length > 0 && surNames != null && surNames.Length > 0");
        }
    }

    /// <summary>
    /// Maps a language abbreviation to its resource subfolder; anything other than English or
    /// Polish logs an error and falls back to English.
    /// </summary>
    private static string Container(string langAbbrev) {
        switch (langAbbrev) {
        case "en":
            return "en/";
        case "pl":
            return "pl/";
        default:
            Debug.LogError("Unsupported lang=" + langAbbrev);
            return "en/";
        }
    }

    /// <summary>
    /// Returns early only when both lists are cached; if either failed to load, both are read again
    /// on the next call.
    /// </summary>
    private void PrepareNamePools(string langAbbrev) {
        if ((firstNames != null) && (surNames != null)) {
            return;
        }

        // name lists
        string containerName = rootFolderPath + Container(langAbbrev);

        var f = Resources.Load<TextAsset>(containerName + firstNameDatabaseFileName);
        if (f) {
            firstNames = f.text.Split('\n');
            for (int i = 0; i < firstNames.Length; i++) {
                firstNames[i] = firstNames[i].Trim();
            }
        }
        else {
            Debug.LogError("firstNameData not found");
        }

        var sn = Resources.Load<TextAsset>(containerName + surNameDatabaseFileName);
        if (sn) {
            surNames = sn.text.Split('\n');
            for (int i = 0; i < surNames.Length; i++) {
                surNames[i] = surNames[i].Trim();
            }
        }
        else {
            Debug.LogError("surNameData not found");
        }
    }

    private void OnChangeUserNameSucceed() {
        isWaitingForResponse = false;
        Hide();
    }

    /// <summary>
    /// Unlike success, the popup stays open so the player can try another name.
    /// </summary>
    private void OnChangeUserNameFailed(string reason) {
        FloatingText.instance.Show("Failed to change nickname! Reason: " + reason, null);
        isWaitingForResponse = false;
    }
}
