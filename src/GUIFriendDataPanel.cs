/*
 * Displays one friend entry and picks its layout from the friend's platform: Facebook, Game
 * Center, or a GameSparks or other platform, where a pending referral reward replaces the normal
 * view with a claim button. Initialize binds the profile and re-runs the layout whenever the
 * profile raises onRefreshData. The invite and uninvite handlers set an invite flag reported
 * through onInviteStatusChanged. The claim handler asks FriendsManager to collect the reward, and
 * its callback switches back to the normal layout and plays the gem animation in PlayerHUD.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Enums;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIFriendDataPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject userDataContainer;
    [SerializeField]
    private TextMeshProUGUI userFirstName;
    [SerializeField]
    private TextMeshProUGUI userLastName;
    [SerializeField]
    [Space(5)]
    private Image userPhoto;
    [SerializeField]
    private Sprite defaultPicture;
    [SerializeField]
    private GameObject facebookIcon;
    [SerializeField]
    private GameObject gameCenterIcon;
    [SerializeField]
    [Space(5)]
    private GameObject userProgressContainer;
    [SerializeField]
    private TextMeshProUGUI userLevel;
    [SerializeField]
    private TextMeshProUGUI userRank;
    [SerializeField]
    [Space(5)]
    private GameObject buttonContainer;
    [SerializeField]
    private Button inviteButton;
    [SerializeField]
    private Button uninviteButton;
    [SerializeField]
    private Button claimButton;
    [SerializeField]
    private TextMeshProUGUI refferalRewardText;
    private UserProfileData userData;
    private bool isInvitable;
    private bool givesReward;
    private bool inviteStatus;
    public event Action<bool> onInviteStatusChanged;
    public bool Invite
    {
        get
        {
            return inviteStatus;
        }
    }
    public UserProfileData UserData
    {
        get
        {
            return userData;
        }
    }
    /// <summary>
    /// Moves the refresh subscription from any previously bound profile to the new one, so a reused
    /// panel reacts only to its current friend; the layout is then built straight away.
    /// </summary>
    public void Initialize(UserProfileData userData, bool isInvitable, bool givesReward)
    {
        if (this.userData != null)
        {
            this.userData.onRefreshData -= OnUserDataChanged;
        }
        this.userData = userData;
        userData.onRefreshData += OnUserDataChanged;
        this.isInvitable = isInvitable;
        this.givesReward = givesReward;
        CheckSetupType();
    }
    /// <summary>
    /// Pass false for trigerEvents to set the flag and buttons without notifying listeners.
    /// </summary>
    public void SetInvite(bool invite, bool trigerEvents = true)
    {
        inviteStatus = invite;
        SwapButtons(invite);
        if (trigerEvents && onInviteStatusChanged != null)
        {
            onInviteStatusChanged(invite);
        }
    }
    public void OnClaimButtonClick()
    {
        PersistentSingleton<FriendsManager>.instance.GSClaimInviteReward(userData.ID, OnClaimRewardSucces);
    }
    public void OnInviteButtonClick()
    {
        SetInvite(true);
    }
    public void OnUninviteButtonClick()
    {
        SetInvite(false);
    }
    private void OnClaimRewardSucces()
    {
        StartCoroutine(ClaimReward());
    }
    private IEnumerator ClaimReward()
    {
        // The rest runs on the next frame after the claim callback.
        yield return null;
        // SetUpForReward hid the user data and showed the claim button, and the normal layouts
        // touch neither, so both are restored here by hand before givesReward is cleared.
        userDataContainer.SetActive(true);
        claimButton.gameObject.SetActive(false);
        givesReward = false;
        CheckSetupType();
        // The first pending InviteRewardCollect response is passed to PlayerHUD, with the gem
        // animation starting at this panel's world position.
        var rgr = PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(RequestType.InviteRewardCollect, true);
        PlayerHUD.GlobalResponseAnimDetails animDetails = new PlayerHUD.GlobalResponseAnimDetails(GlobalResponseType.UserGems,
                    new HUDBarsAnimate.AnimDetails()
                    {
                        newAnimStartPos = GetComponent<RectTransform>().position
                    }, false);
        SingletonObservableBehaviour<PlayerHUD>.instance.HandleRGR(rgr, new List<PlayerHUD.GlobalResponseAnimDetails>() { animDetails }, false);
    }
    private void SwapButtons(bool isInvited)
    {
        inviteButton.gameObject.SetActive(!isInvited);
        uninviteButton.gameObject.SetActive(isInvited);
    }
    private void OnUserDataChanged()
    {
        CheckSetupType();
    }
    private void CheckSetupType()
    {
        // givesReward matters only for GameSparks profiles; Facebook and Game Center layouts
        // ignore it, and any other platform gets the GameSparks layout.
        switch (userData.Platform)
        {
            case SocialMediaPlatoform.Facebook:
                SetUpForFacebook();
                break;
            case SocialMediaPlatoform.GameCenter:
                SetUpForGameCenter();
                break;
            case SocialMediaPlatoform.GameSparks:
                if (givesReward)
                {
                    SetUpForReward();
                }
                else
                {
                    SetUpForGameSparks();
                }
                break;
            default:
                SetUpForGameSparks();
                break;
        }
    }
    /// <summary>
    /// Unsubscribing stops the profile's refresh event from calling into a destroyed panel.
    /// </summary>
    private void OnDestroy()
    {
        if (userData != null)
        {
            userData.onRefreshData -= OnUserDataChanged;
        }
    }
    private void SetUpForReward()
    {
        userDataContainer.SetActive(false);
        userProgressContainer.SetActive(false);
        buttonContainer.SetActive(false);
        claimButton.gameObject.SetActive(true);

        // Shows the reward from GetReward with a plus sign, e.g. a gemsMax of 50 gives "+50"; the
        // name fields are left as they were.
        refferalRewardText.text = "+"+GetReward();
        userPhoto.sprite = userData.PhotoAsSprite;
        bool facebookIconIsActive = userData.HasFacebookConnected;
        bool gameCenterIconIsActive = false;
        gameCenterIcon.SetActive(gameCenterIconIsActive);
        facebookIcon.SetActive(facebookIconIsActive);
    }
    private void SetUpForGameSparks()
    {
        bool facebookIconIsActive = userData.HasFacebookConnected;
        // The Game Center icon follows the local user's connection, not the friend's.
        bool gameCenterIconIsActive = User.LocalUser.HasGameCenterConnected;
        // Invitable friends show the invite buttons instead of level and rank.
        buttonContainer.SetActive(isInvitable);
        userProgressContainer.SetActive(!isInvitable);
        gameCenterIcon.SetActive(gameCenterIconIsActive);
        facebookIcon.SetActive(facebookIconIsActive);
        // With Facebook connected the real name and photo are shown; otherwise the nickname and
        // the default picture.
        if (facebookIconIsActive)
        {
            userFirstName.text = userData.FirstName;
            userLastName.text = userData.NameSecondPart;
            userPhoto.sprite = userData.PhotoAsSprite;
        }
        else
        {
            userFirstName.text = userData.NickName;
            userLastName.text = string.Empty;
            userPhoto.sprite = defaultPicture;
        }
        userLevel.text = userData.Level;
        userRank.text = userData.Rank;
    }
    private void SetUpForFacebook()
    {
        buttonContainer.SetActive(isInvitable);
        userProgressContainer.SetActive(!isInvitable);
        gameCenterIcon.SetActive(false);
        facebookIcon.SetActive(true);
        userFirstName.text = userData.FirstName;
        userLastName.text = userData.NameSecondPart;
        userPhoto.sprite = userData.PhotoAsSprite;
    }
    private void SetUpForGameCenter()
    {
        buttonContainer.SetActive(isInvitable);
        userProgressContainer.SetActive(!isInvitable);
        gameCenterIcon.SetActive(true);
        facebookIcon.SetActive(false);
        userFirstName.text = userData.FirstName;
        userLastName.text = userData.NameSecondPart;
        // Game Center entries always use the default picture.
        userPhoto.sprite = defaultPicture;
    }
    private int GetReward()
    {
        // Looks up the referral chest by id and returns its maximum gems, or 0 when the id is not
        // in ChestsDict, which shows as "+0".
        var chestId = PersistentSingleton<Core.InitData.InitDataManager>.instance.GameSettings.referralLevelRewardId;
        Core.InitData.ChestInitData chestConfig;
        if (PersistentSingleton<Core.InitData.InitDataManager>.instance.ChestsDict.TryGetValue(chestId,out chestConfig))
        {
            return chestConfig.gemsMax;
        }
        return 0;
    }
}
