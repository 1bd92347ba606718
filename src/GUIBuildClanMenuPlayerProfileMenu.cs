/*
 * View model for the clan menu's player profile screen. Prepare stores the typed data model, and
 * UpdateView turns it into strings and flags. It assigns them through setters that call
 * NotifyProperty, so bound UI refreshes on each assignment. Each stat row pairs a localized label
 * with a value in one rich-text template, and clan details are filled only when the data model
 * reports membership. The invite button is enabled by the same four checks that
 * OnInviteButtonInactiveClick walks to pick a message. Inviting keeps a loading throbber waiting
 * until a callback clears isRequestPending.
 */
using System;
using UnityEngine;
using Foundation;

public class GUIBuildClanMenuPlayerProfileMenu : GUIBuildClanMenuViewModel
{

    public GUIClanAvatarController clanAvatar;

    #region Fields

    /// <summary>
    /// {0} takes the localized field label and {1} the value, and only the value is wrapped in the
    /// font tag. For example, label Arena and value X give "Arena: &lt;font ...&gt;X&lt;/font&gt;".
    /// </summary>
    private static string FIELD_FORMAT = "{0}: <font=\"Groboldov_riffic_eu_ru\" material=\"Groboldov_riffic_eu_ru_default\">{1}</font>";
    /// <summary>
    /// Localization keys for the label half of each stat row, passed to CreateFormatedString.
    /// </summary>
    private const string PLAYER_REFFERAL = "PLAYER_INFO_REFFERAL";
    private const string PLAYER_ARENA = "PLAYER_INFO_ARENA";
    private const string PLAYER_ATT_WON = "PLAYER_INFO_ATTACKS_WON";
    private const string PLAYER_DEF_WON = "PLAYER_INFO_DEFENSES_WON";
    private const string PLAYER_CARDS = "PLAYER_INFO_CARDS_FOUND";
    private const string PLAYER_MAX_TROPHIES = "PLAYER_INFO_MAX_TROPHIES";
    private const string PLAYER_DONATIONS = "PLAYER_INFO_DONATIONS";
    private const string PLAYER_ID = "PLAYER_INFO_ID";
    private const string PLAYER_CLAN_CODE = "CLAN_INFO_CLAN_CODE";

    /// <summary>
    /// Set in Prepare. Every read in UpdateView and the inactive-click check goes through it, so
    /// Prepare must run first.
    /// </summary>
    private GUIBuildClanMenuPlayerProfileMenuDataModel dataModel;
    private GUIBuildClanMenu parentWindow;

    #endregion

    #region BindableProperties
    private string playerNameText;
    private string playerRefferalText;
    private string playerRangText;
    private string playerArenaText;
    private string playerAttacksWonText;
    private string playerDefencesWonText;
    private string playerCardsFoundText;
    private string playerHighestTrophiesText;
    private string playerTotalDonationsText;
    private int playerTrophies;
    private bool isPlayerInClan;
    private bool canSendInvite;
    private string clanNameText;
    private string clanCodeText;
    private bool achievementButtonVisible;
    private bool isBackButtonVisible;

    #endregion

    #region MonoBehaviourMethods

    void Start()
    {

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    #endregion

    #region PublicMethods

    public void OnAchievementsButtonClick()
    {
        Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.AchievementMenu);
    }

    /// <summary>
    /// True from the invite click until either invite callback runs. The throbber's condition reads
    /// it.
    /// </summary>
    private bool isRequestPending = false;

    public void OnInviteToClanButtonClick()
    {
        // Set before WaitFor is given the condition !isRequestPending, which turns true only once
        // a callback clears the flag.
        isRequestPending = true;
        LoadingThrobber.instance.WaitFor(() => !isRequestPending);
        PersistentSingleton<ClanManager>.instance.InviteUserToClan(dataModel.PlayerID, OnInvitePlayerToClanSuccess, OnInvitePlayerToClanFail);
    }

    #endregion

    #region PublicOverrideMethods

    public override void Prepare(GUIDataModel dataModel)
    {
        // The cast throws InvalidCastException for any other data model type. The typed field is
        // stored before base.Prepare runs.
        this.dataModel = (GUIBuildClanMenuPlayerProfileMenuDataModel)dataModel;
        base.Prepare(dataModel);
    }

    public override void UpdateView()
    {
        PlayerNameText = dataModel.PlayerName;
        
        // The rank label shows the raw trophy count, so 1250 trophies gives "1250".
        PlayerRangText = dataModel.Trophies.ToString();
        PlayerRefferalText = CreateFormatedString(PLAYER_REFFERAL, dataModel.PlayerRefferal);
        // The arena code name is upper-cased and used as a localization key, while
        // CreateFormatedString localizes the label separately.
        PlayerArenaText = CreateFormatedString(PLAYER_ARENA, LocalizationService.Instance.Get(dataModel.PlayerArena.ToUpper()));
        PlayerAttacksWonText = CreateFormatedString(PLAYER_ATT_WON, dataModel.AttacksWon.ToString());
        PlayerDefencesWonText = CreateFormatedString(PLAYER_DEF_WON, dataModel.DefencesWon.ToString());
        PlayerCardsFoundText = CreateFormatedString(PLAYER_CARDS, dataModel.CardsFound.ToString());
        PlayerHighestTrophiesText = CreateFormatedString(PLAYER_MAX_TROPHIES, dataModel.HighestTrophies.ToString());

        // Assigned first because the branch below and the CanSendInvite line read the property
        // back.
        IsPlayerInClan = dataModel.IsInClan;

        // When the player is not in a clan, the donation, clan name, clan code and avatar values
        // keep whatever an earlier UpdateView set. TotalDonations would need the member record,
        // which is null in that case.
        if(IsPlayerInClan)
        {
            PlayerTotalDonationsText = CreateFormatedString(PLAYER_DONATIONS, dataModel.TotalDonations.ToString());
            ClanNameText = dataModel.ClanName;
            ClanCodeText = dataModel.ClanCode;
            // ClanData converts the stored avatar string into settings before the avatar
            // controller gets them.
            clanAvatar.SetAvatarValues(ClanData.AvatarStringToAvatarSettings(dataModel.ClanAvatar));
        }

        PlayerTrophies = dataModel.Trophies;

        var isUserSelf = dataModel.PlayerID == User.LocalUser.UserId;
        var hasPermission = PersistentSingleton<ClanManager>.instance.IsLocalUserInClanAndCanPerformClanAction(Core.Enums.ClanActionType.InviteUser, false);
        // All four conditions must hold: the target is not in a clan, is not the local user, the
        // local user may invite, and the local clan's memberInvitations has no entry for this id.
        // For example, a clanless player who was already invited gives false.
        CanSendInvite = !IsPlayerInClan && !isUserSelf && hasPermission && !PersistentSingleton<ClanManager>.instance.LocalUserClan.memberInvitations.ContainsKey(dataModel.PlayerID);

        // Only the local user's own profile shows the achievements button.
        AchievementButtonVisible = dataModel.PlayerID == User.LocalUser.UserId;
    }

    public override void Dispose()
    {
        base.Dispose();
        parentWindow = null;
    }

    #endregion

    #region PrivateMethods

    /// <summary>
    /// Localizes the key, then fills the template. For example, PLAYER_INFO_ARENA with value X
    /// yields the localized label, a colon, and X in the value font.
    /// </summary>
    private string CreateFormatedString(string key, string value)
    {
        var fieldName = LocalizationService.Instance.Get(key);

        return String.Format(FIELD_FORMAT, fieldName, value);
    }

    /// <summary>
    /// Clears the flag to release the throbber, then rebuilds the view so CanSendInvite is checked
    /// again against the clan's current invitations.
    /// </summary>
    private void OnInvitePlayerToClanSuccess()
    {
        isRequestPending = false;
        UpdateView();
    }

    private void OnInvitePlayerToClanFail()
    {
        // Cleared on failure too, otherwise the throbber's condition would never become true.
        isRequestPending = false;
        var noPermission = LocalizationService.Instance.Get("CLAN_INVITE_PLAYER_FAIL");
        FloatingText.instance.Show(noPermission, Color.red);
    }

    #endregion

    public override void SetupKeyGenerators()
    {
        base.SetupKeyGenerators();

        // Registers a message generator for clicks on the invite button while it is inactive,
        // keyed by that button's id.
        InactiveClickKeyGenerators.Add("FT_GUIBuildClanMenuPlayerProfileMenu_InviteToClanButton", OnInviteButtonInactiveClick);
    }

    /// <summary>
    /// Tests the CanSendInvite conditions in the same order and returns the message key of the
    /// first one that blocks the invite. If none match, it falls back to genericInactiveClickKey.
    /// </summary>
    private string OnInviteButtonInactiveClick()
    {
        if (IsPlayerInClan)
        {
            return "FT_INVITE_PLAYER_ALREADY_IN_CLAN";
        }
        if (dataModel.PlayerID == User.LocalUser.UserId)
        {
            return "FT_INVITE_LOCAL_USER";
        }
        if (!PersistentSingleton<ClanManager>.instance.IsLocalUserInClanAndCanPerformClanAction(Core.Enums.ClanActionType.InviteUser, false))
        {
            return "FT_INVITE_NO_PERMISSION";
        }
        if (PersistentSingleton<ClanManager>.instance.LocalUserClan.memberInvitations.ContainsKey(dataModel.PlayerID))
        {
            return "FT_INVITE_PLAYER_ALREADY_INVITED";
        }

        return genericInactiveClickKey;
    }

    #region BindableProperties

    /// <summary>
    /// Each setter stores the value and then calls NotifyProperty with the property name and new
    /// value. Bindings are therefore notified on every assignment, even when the value has not
    /// changed.
    /// </summary>
    public string PlayerNameText
    {
        get { return playerNameText; }
        set
        {
            playerNameText = value;
            NotifyProperty("PlayerNameText", PlayerNameText);
        }
    }

    public string PlayerRefferalText
    {
        get { return playerRefferalText; }
        set
        {
            playerRefferalText = value;
            NotifyProperty("PlayerRefferalText", PlayerRefferalText);
        }
    }

    public string PlayerRangText
    {
        get { return playerRangText; }
        set
        {
            playerRangText = value;
            NotifyProperty("PlayerRangText", PlayerRangText);
        }
    }

    public string PlayerArenaText
    {
        get { return playerArenaText; }
        set
        {
            playerArenaText = value;
            NotifyProperty("PlayerArenaText", PlayerArenaText);
        }
    }

    public string PlayerAttacksWonText
    {
        get { return playerAttacksWonText; }
        set
        {
            playerAttacksWonText = value;
            NotifyProperty("PlayerAttacksWonText", PlayerAttacksWonText);
        }
    }

    public string PlayerDefencesWonText
    {
        get { return playerDefencesWonText; }
        set
        {
            playerDefencesWonText = value;
            NotifyProperty("PlayerDefencesWonText", PlayerDefencesWonText);
        }
    }

    public string PlayerCardsFoundText
    {
        get { return playerCardsFoundText; }
        set
        {
            playerCardsFoundText = value;
            NotifyProperty("PlayerCardsFoundText", PlayerCardsFoundText);
        }
    }

    public string PlayerHighestTrophiesText
    {
        get { return playerHighestTrophiesText; }
        set
        {
            playerHighestTrophiesText = value;
            NotifyProperty("PlayerHighestTrophiesText", PlayerHighestTrophiesText);
        }
    }

    public string PlayerTotalDonationsText
    {
        get { return playerTotalDonationsText; }
        set
        {
            playerTotalDonationsText = value;
            NotifyProperty("PlayerTotalDonationsText", PlayerTotalDonationsText);
        }
    }

    public int PlayerTrophies
    {
        get { return playerTrophies; }
        set
        {
            playerTrophies = value; NotifyProperty("PlayerTrophies", PlayerTrophies);
        }
    }

    public bool IsPlayerInClan
    {
        get { return isPlayerInClan; }
        set
        {
            isPlayerInClan = value;
            NotifyProperty("IsPlayerInClan", IsPlayerInClan);
        }

    }

    public bool CanSendInvite
    {
        get { return canSendInvite; }
        set
        {
            canSendInvite = value;
            NotifyProperty("CanSendInvite", CanSendInvite);
        }
    }

    public string ClanNameText
    {
        get { return clanNameText; }
        set
        {
            clanNameText = value;
            NotifyProperty("ClanNameText", ClanNameText);
        }
    }

    public string ClanCodeText
    {
        get { return clanCodeText; }
        set
        {
            clanCodeText = value;
            NotifyProperty("ClanCodeText", ClanCodeText);
        }
    }

    public bool AchievementButtonVisible
    {
        get { return achievementButtonVisible; }
        set
        {
            achievementButtonVisible = value;
            NotifyProperty("AchievementButtonVisible", AchievementButtonVisible);
        }
    }

    public bool IsBackButtonVisible
    {
        get { return isBackButtonVisible; }
        set
        {
            isBackButtonVisible = value;
            NotifyProperty("IsBackButtonVisible", IsBackButtonVisible);
        }
    }

    #endregion
}
