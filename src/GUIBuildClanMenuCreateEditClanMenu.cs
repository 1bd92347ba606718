/*
 * Drives the clan form used both to create a new clan and to edit the local user's clan.
 * UpdateView picks the mode from ClanManager, fills the inputs and sets the mode flags; the button
 * and input handlers then change local state and mark it dirty through IsDirty, which also
 * publishes AreAnyChangesMade. The avatar editor and the location selector are reached through the
 * parent GUIBuildClanMenu set in Init, and they report back via callbacks. OnSaveCreateButtonClick
 * validates and censors the texts, then sends a create or update request to ClanManager, holding a
 * loading throbber until one of the four result callbacks clears isRequestPending.
 */
using Core.Enums;
using System;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

using Object = UnityEngine.Object;

public class GUIBuildClanMenuCreateEditClanMenu : GUIBuildClanMenuViewModel 
{
    //-- Constants ---------------------------------------------
    private const int MINIMUM_TROPHIES_DELTA = 100;

    private const string ACTIVE_INPUT_FORMAT   = "<mark=#2A272F40>{0}</mark>";
    private const string INACTIVE_INPUT_FORMAT = "<mark=#2A272FEF>{0}</mark>";


    [SerializeField] private TMP_InputField clanName;
    [SerializeField] private TMP_InputField clanDescription;
    [SerializeField] private TextMeshProUGUI clanMinimumTrophies;
    [SerializeField] private GUIClanAvatarController clanAvatar;
      
    [Space(10)]
    [SerializeField] private TextMeshProUGUI clanNameTextField;
    
    [SerializeField] private Sprite activeInputBG;
    [SerializeField] private Sprite inactiveInputBG;
    [SerializeField] private Material activeInputMat;
    [SerializeField] private Material inactiveInputMat;
    /// <summary>
    /// Avatar being edited. UpdateViewForCreate, UpdateViewForEdit and OnClanAvatarSettingsChanged
    /// replace it, and it is turned into an avatar string only when the form is saved.
    /// </summary>
    private ClanAvatarSettings clanAvatarSettings;
    private ClanLocationType locationType;
    private ClanRecrutationType recrutationType;

    /// <summary>
    /// Saved clan, loaded only by an edit-mode UpdateView and cleared by Dispose. While it is null,
    /// OnChangeMinimumTrophies compares against 0.
    /// </summary>
    private ClanData clanData;
    private GUIBuildClanMenu parentWindow;
    
    /// <summary>
    /// Backing flag for IsDirty. Write through the property so that AreAnyChangesMade is published
    /// too.
    /// </summary>
    private bool isDirty = false;
    /// <summary>
    /// True from the moment a save request is sent until a success or fail callback runs. The
    /// loading throbber polls it to know when to release the screen.
    /// </summary>
    private bool isRequestPending = false;
    
    private string saveCreateButtonLabel;
    private string clanRecrutationTypeText;
    private string clanLocationTypeText;
    private string descriptionCharacterLimit;
    
    private bool isInCreateNewClanMode;
    private bool areAnyChangesMade;

    /// <summary>
    /// In create mode every write forces AreAnyChangesMade to true, so an untouched new form can
    /// still be submitted. In edit mode it simply mirrors the flag. IsInCreateNewClanMode must
    /// already be set before writing here, because the setter reads it.
    /// </summary>
    private bool IsDirty
    {
        get => isDirty;
        set
        {
            isDirty = value;

            if (isInCreateNewClanMode)
            {
                AreAnyChangesMade = true;
            }
            else
            {
                AreAnyChangesMade = isDirty;
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();   
    }

    /// <summary>
    /// Opens the avatar editor on the current settings. The editor's save button calls
    /// OnClanAvatarSettingsChanged with the chosen avatar.
    /// </summary>
    public void OnEditAvatarButtonClick()
    {
        parentWindow.editAvatarPanel.Init(parentWindow);
        parentWindow.editAvatarPanel.Prepare(new GUIBuildClanMenuEditAvatarMenuDataModel(clanAvatarSettings, OnClanAvatarSettingsChanged));
        parentWindow.editAvatarPanel.Show();
    }
    
    /// <summary>
    /// The chosen location comes back through OnClanLocationSelected.
    /// </summary>
    public void OnBrowseLocationButtonClick()
    {
        parentWindow.ClanLocationSelector.Show(OnClanLocationSelected, false);
    }
    
    /// <summary>
    /// Must run before the avatar, location and success handlers, since they all go through
    /// parentWindow.
    /// </summary>
    public override void Init(GUIViewModel parent)
    {
        base.Init(parent);
        parentWindow = (GUIBuildClanMenu) parent;
    }

    /// <summary>
    /// Stops at the first failing check, shows a red floating message and sends nothing. The checks
    /// run in this order: nothing changed, empty name, banned words in the name, empty description,
    /// banned words in the description.
    /// </summary>
    public void OnSaveCreateButtonClick()
    {
        if (!IsDirty)
        {
            return;
        }

        if (clanName.text.IsNullOrEmpty())
        {
            var missingClanName = Foundation.LocalizationService.Instance.Get("CLAN_INFO_MISSING_NAME");
            FloatingText.instance.Show(missingClanName, Color.red);
            return;
        }

        var modifiedCName = clanName.text;
        // When banned words are found, the censored text replaces the field contents and the save
        // is aborted. The user sees what was changed and must press save again.
        if (PersistentSingleton<ProfanityFilter>.instance.CensoreBannedWords(ref modifiedCName, out var nameBannedWordsCount))
        {
            clanName.text = modifiedCName;
            var forbiddenWordsInName = Foundation.LocalizationService.Instance.Get("CLANS_FORBIDDEN_WORDS_IN_NAME");
            FloatingText.instance.Show(forbiddenWordsInName, Color.red);
            return;
        }


        if (clanDescription.text.IsNullOrEmpty())
        {
            var missingDescription = Foundation.LocalizationService.Instance.Get("CLAN_INFO_MISSING_DESCRIPTION");
            FloatingText.instance.Show(missingDescription, Color.red);
            return;
        }

        var modifiedCDescription = clanDescription.text;
        if (PersistentSingleton<ProfanityFilter>.instance.CensoreBannedWords(ref modifiedCDescription, out var descriptionBannedWordsCount))
        {
            clanDescription.text = modifiedCDescription;
            var forbiddenWordsInDescription = Foundation.LocalizationService.Instance.Get("CLANS_FORBIDDEN_WORDS_IN_DESCRIPTION");
            FloatingText.instance.Show(forbiddenWordsInDescription, Color.red);
            return;
        }
      
        // The parse result is ignored, so text that does not parse sends 0 as the minimum.
        int.TryParse(clanMinimumTrophies.text, out var minTrophies);

        isRequestPending = true;
        
        // Blocks input until isRequestPending turns false, which only the four result callbacks
        // below do.
        LoadingThrobber.instance.WaitFor(() => !isRequestPending, hUDButton: null, blockInteraction: true);

        if (isInCreateNewClanMode)
        {
            // Only creation sends the clan name. The update request takes no name, which matches
            // the name field being locked in edit mode.
            PersistentSingleton<ClanManager>.instance.CreateLocalUserClan(clanName.text, ClanData.AvatarSettingsToAvatarString(clanAvatarSettings), locationType, clanDescription.text, recrutationType, minTrophies, OnCreateClanDataSuccess, OnCreateClanDataFail);
        }
        else
        {
            PersistentSingleton<ClanManager>.instance.UpdateLocalUserClan(ClanData.AvatarSettingsToAvatarString(clanAvatarSettings), locationType, clanDescription.text, recrutationType, minTrophies, OnUpdateClanDataSuccess, OnUpdateClanDataFail);
        }
    }

    /// <summary>
    /// A value of next above 0 steps forward and anything else steps back, wrapping at both ends.
    /// The enum is treated as the consecutive values 0 to count-1: with three names, stepping
    /// forward from 2 gives 0 and stepping back from 0 gives 2. The label is refreshed even when
    /// the value did not change.
    /// </summary>
    public void OnChangeRecrutationType(int next)
    {
        var clanRecrutationTypesCount = Enum.GetNames(typeof(ClanRecrutationType)).Length;
        var nextIndex = (int)recrutationType;
        if (next > 0)
        {
            nextIndex++;

            if (nextIndex >= clanRecrutationTypesCount)
            {
                nextIndex = 0;
            }
        }
        else
        {
            nextIndex--;

            if (nextIndex < 0)
            {
                nextIndex = clanRecrutationTypesCount - 1;
            }
        }

        var newRecrutationType = (ClanRecrutationType) nextIndex;
        if (recrutationType != newRecrutationType)
        {
            recrutationType = newRecrutationType;

            IsDirty = true;
        }

        ClanRecrutationTypeText = Foundation.LocalizationService.Instance.Get(ClanData.RecrutationTypeToLocalizationKey(recrutationType));
    }

    public void OnChangeMinimumTrophies(int increment)
    {
        // Change detection compares against the saved clan value, or 0 when no clan is loaded, not
        // against the value currently shown.
        var minimumTrophies = clanData == null ? 0 : clanData.requiredMemberTrophies;

        // Example: shown 250 with a positive increment gives 350, capped at
        // ClanManager.MAX_TROPHIES_AMOUNT; shown 50 with a decrement gives -50, clamped to 0. If
        // the text does not parse, it is reset to the baseline and nothing is marked dirty.
        if (int.TryParse(clanMinimumTrophies.text, out var changedTrophies))
        {
            if (increment > 0)
            {
                changedTrophies += MINIMUM_TROPHIES_DELTA;

                if (changedTrophies > ClanManager.MAX_TROPHIES_AMOUNT)
                {
                    changedTrophies = ClanManager.MAX_TROPHIES_AMOUNT;
                }
            }
            else
            {
                changedTrophies -= MINIMUM_TROPHIES_DELTA;

                if (changedTrophies < 0)
                {
                    changedTrophies = 0;
                }
            }

            // Landing back on the saved value does not clear IsDirty; it only avoids setting it.
            if (changedTrophies != minimumTrophies)
            {
                minimumTrophies = changedTrophies;
                
                IsDirty = true;
            }
        }
        else
        {
            changedTrophies = minimumTrophies;
        }

        clanMinimumTrophies.text = changedTrophies.ToString();
    }

    public void OnDescriptionChange()
    {
        // Builds a counter label such as 12/200 from the current length and the field's character
        // limit. Both UpdateView paths call this as well, which is why UpdateViewForEdit resets
        // IsDirty afterwards.
        DescriptionCharacterLimit = clanDescription.text.Length + "/" + clanDescription.characterLimit;
        
        IsDirty = true;
    }

    public override void UpdateView()
    {
        // Without a ClanManager the form keeps whatever it showed before.
        if (PersistentSingleton<ClanManager>.instance == null)
        {
            return;
        }

        // Membership decides the mode: a member edits their clan, and anyone else gets an empty
        // create form.
        if (PersistentSingleton<ClanManager>.instance.IsLocalUserInAnyClan)
        {
            clanData = PersistentSingleton<ClanManager>.instance.LocalUserClan;
            UpdateViewForEdit();
        }
        else
        {
            UpdateViewForCreate();
        }
    }

    /// <summary>
    /// Clears the parent and clan references, so Init and UpdateView must run again before the
    /// handlers that use them.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        parentWindow = null;
        clanData = null;
    }
    
    #region  Private Methods
    
    /// <summary>
    /// Resets every input to its default: blank texts, 0 trophies, Everyone, Global and a fresh
    /// ClanAvatarSettings. It also unlocks the name field with the active look.
    /// </summary>
    private void UpdateViewForCreate()
    {
        clanName.text = string.Empty;
        clanDescription.text = string.Empty;
        clanMinimumTrophies.text = "0";
        recrutationType = ClanRecrutationType.Everyone;
        ClanRecrutationTypeText = Foundation.LocalizationService.Instance.Get(ClanData.RecrutationTypeToLocalizationKey(recrutationType));
        locationType = ClanLocationType.Global;
        // The location label is the enum name with underscores shown as spaces, so a value named
        // A_B reads "A B".
        ClanLocationTypeText = locationType.ToString().Replace('_', ' ');
        clanAvatarSettings = new ClanAvatarSettings();
        clanAvatar.SetAvatarValues(clanAvatarSettings);
        SaveCreateButtonLabel = Foundation.LocalizationService.Instance.Get("CLAN_INFO_CREATE");
        ClanRecrutationTypeText = Foundation.LocalizationService.Instance.Get(ClanData.RecrutationTypeToLocalizationKey(ClanRecrutationType.Everyone));
        
        OnDescriptionChange();

        ClanNameInputFieldBackground = activeInputBG;
        clanNameTextField.fontSharedMaterial = activeInputMat;
        clanName.interactable = true;

        // The mode flag is set before IsDirty because the IsDirty setter reads it to decide
        // AreAnyChangesMade.
        IsInCreateNewClanMode = true;
        
        IsDirty = true;
    }

    /// <summary>
    /// Copies the saved clan into the inputs and locks the name field with the inactive look, since
    /// only creation sends a name.
    /// </summary>
    private void UpdateViewForEdit()
    {
        clanName.text = clanData.name;
        clanDescription.text = clanData.description;
        ClanRecrutationTypeText = Foundation.LocalizationService.Instance.Get(ClanData.RecrutationTypeToLocalizationKey(recrutationType));
        clanMinimumTrophies.text = clanData.requiredMemberTrophies.ToString();
        recrutationType = clanData.recrutationType;
        locationType = clanData.location;
        ClanLocationTypeText = locationType.ToString().Replace('_', ' ');
        clanAvatarSettings = ClanData.AvatarStringToAvatarSettings(clanData.avatar);
        clanAvatar.SetAvatarValues(clanAvatarSettings);
        SaveCreateButtonLabel = Foundation.LocalizationService.Instance.Get("CLAN_INFO_SAVE");
        // Sets the recruitment label from the clan's own stored recruitment type.
        ClanRecrutationTypeText = Foundation.LocalizationService.Instance.Get(ClanData.RecrutationTypeToLocalizationKey(clanData.recrutationType));
        
        OnDescriptionChange();

        ClanNameInputFieldBackground = inactiveInputBG;
        clanNameTextField.fontSharedMaterial = inactiveInputMat;
        clanName.interactable = false;

        IsInCreateNewClanMode = false;

        // Comes last so that the dirty flag set by OnDescriptionChange above is cleared, and a
        // freshly loaded clan shows no pending changes.
        IsDirty = false;
    }

    /// <summary>
    /// Marks the form dirty only on a real change, but always refreshes the label.
    /// </summary>
    private void OnClanLocationSelected(ClanLocationType newLocationType)
    {
        if (locationType != newLocationType)
        {
            locationType = newLocationType;
            
            IsDirty = true;
        }

        ClanLocationTypeText = locationType.ToString().Replace('_', ' ');
    }
    
    /// <summary>
    /// Callback from the avatar editor's save. Whether the settings differ is judged by the !=
    /// operator on ClanAvatarSettings, and the preview is refreshed either way.
    /// </summary>
    private void OnClanAvatarSettingsChanged(ClanAvatarSettings settings)
    {
        if (clanAvatarSettings != settings)
        {
            clanAvatarSettings = settings;
            IsDirty = true;
        }

        clanAvatar.SetAvatarValues(settings);
    }

    /// <summary>
    /// Clears the pending flag to release the throbber. It then closes all clan menus and opens
    /// clan info built from ClanManager's current LocalUserClan.
    /// </summary>
    private void OnCreateClanDataSuccess(ClanData data)
    {
        isRequestPending = false;
        IsDirty = false;
        FloatingText.instance.Show(Foundation.LocalizationService.Instance.Get("CLAN_CREATE_SUCCESS"), Color.green);
        parentWindow.clanMenuController.HideAll(true);
        parentWindow.clanMenuController.GoToMenu(ClanMenuType.ClanInfo, new GUIBuildClanMenuClanInfoMenuDataModel(parentWindow.clanMenuController, PersistentSingleton<ClanManager>.instance.LocalUserClan));
    }

    /// <summary>
    /// Releases the throbber, clears the dirty state and calls GoBack.
    /// </summary>
    private void OnUpdateClanDataSuccess()
    {
        isRequestPending = false;
        IsDirty = false;
        FloatingText.instance.Show(Foundation.LocalizationService.Instance.Get("CLAN_EDIT_SUCCESS"), Color.green);
        GoBack();
    }

    /// <summary>
    /// A failure releases the throbber but leaves IsDirty set, so the same form can be submitted
    /// again unchanged.
    /// </summary>
    private void OnCreateClanDataFail()
    {
        isRequestPending = false;
        FloatingText.instance.Show(Foundation.LocalizationService.Instance.Get("CLAN_CREATE_FAIL"), Color.red);
    }

    private void OnUpdateClanDataFail()
    {
        isRequestPending = false;
        FloatingText.instance.Show(Foundation.LocalizationService.Instance.Get("CLAN_EDIT_FAIL"), Color.red);
    }
    
    #endregion


    #region  Publishers
    
    /// <summary>
    /// Each publisher setter stores the value and calls NotifyProperty with the property's name as
    /// a string. Renaming a property therefore means updating that string as well.
    /// </summary>
    public string SaveCreateButtonLabel
    {
        get => saveCreateButtonLabel;
        set
        {
            saveCreateButtonLabel = value;
            NotifyProperty("SaveCreateButtonLabel", SaveCreateButtonLabel);
        }
    }
    
    public string ClanRecrutationTypeText
    {
        get => clanRecrutationTypeText;
        set
        {
            clanRecrutationTypeText = value;
            NotifyProperty("ClanRecrutationTypeText", ClanRecrutationTypeText);
        }
    }
    
    public string ClanLocationTypeText
    {
        get => clanLocationTypeText;
        set
        {
            clanLocationTypeText = value;
            NotifyProperty("ClanLocationTypeText", ClanLocationTypeText);
        }
    }
    
    public string DescriptionCharacterLimit
    {
        get => descriptionCharacterLimit;
        set
        {
            descriptionCharacterLimit = value;
            NotifyProperty("DescriptionCharacterLimit", DescriptionCharacterLimit);
        }
    }
    
    public bool IsInCreateNewClanMode
    {
        get => isInCreateNewClanMode;
        set
        {
            isInCreateNewClanMode = value;
            NotifyProperty("IsInCreateNewClanMode", IsInCreateNewClanMode);
        }
    }

    public bool AreAnyChangesMade
    {
        get => areAnyChangesMade;
        set
        {
            areAnyChangesMade = value;
            NotifyProperty("AreAnyChangesMade", AreAnyChangesMade);
        }
    }

    private Sprite clanNameInputFieldBackground;
    public Sprite ClanNameInputFieldBackground
    {
        get => clanNameInputFieldBackground;
        set
        {
            clanNameInputFieldBackground = value;
            NotifyProperty("ClanNameInputFieldBackground", ClanNameInputFieldBackground);
        }
    }

    #endregion
}
