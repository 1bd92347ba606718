/*
 * Renders the help-request module inside a chat message. It shows card progress, a header for
 * expired, in-progress or complete requests, and a donate button. UpdateData takes the message
 * content, asks the clan manager how many cards the local user can give, and sets the progress
 * bar, header and button state from those numbers. A donate click goes through the parent panel.
 * On success the local member's given-card count is raised, and a coroutine passes the donation's
 * global response to the HUD for a user-experience animation.
 */
using UIPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Wyświetlany moduł wewnątrz wiadomości chatu typu 'HelpRequest'
/// Chat's message 'HelpRequest' module
/// </summary>
public sealed class GUIMessageContentDataHelpRequest : GUIMessageContentData
{
    #region Inspector
    [SerializeField] TMPro.TextMeshProUGUI progressBarHeader = null;
    [SerializeField] TMPro.TextMeshProUGUI progressText = null;
    [SerializeField] Image progressBarFill = null;

    [Space(5)]
    [SerializeField] InteractableElement donateInteractable = null;
    [SerializeField] ProImage buttonImage = null;
    [SerializeField] TMPro.TextMeshProUGUI buttonLabel = null;
    [SerializeField] Material disabledMaterial = null;
    [SerializeField] GameObject rewardIcon = null;
    [SerializeField] TMPro.TextMeshProUGUI rewardAmount = null;
    #endregion Inspector

    /// <summary>
    /// Holds content only when the last UpdateData received help-request data, and is null
    /// otherwise. The donate click and both UI setters rely on this.
    /// </summary>
    Core.Chat.MessageContentDataHelpRequest messageContent;
    string requesterUid;
    /// <summary>
    /// Cached from the clan manager during UpdateData and sent unchanged with the donate click.
    /// </summary>
    int amountToDonate;

    public Core.Chat.MessageContentDataHelpRequest MessageContent { get => messageContent; }
    public string RequesterUid { get => requesterUid; }

    #region GUIMessageContentData

    public override void UpdateData(GUIMessagePanel parent, Core.Chat.MessageContentData data)
    {
        base.UpdateData(parent, data);
        // Cleared first so non-help-request data leaves no stale content. The requester uid is not
        // cleared and keeps its last value.
        this.messageContent = null;

        if (data != null && data is Core.Chat.MessageContentDataHelpRequest)
        {
            this.messageContent = data as Core.Chat.MessageContentDataHelpRequest;
            requesterUid = messageContent.RequesterUID;
        }

        if (messageContent != null)
        {
            progressText.text = $"{messageContent.RequestData.receivedCards}/{messageContent.RequestData.requiredCards}";

            var amountCardInfo = PersistentSingleton<ClanManager>.instance.GetAmountOfCardsToDonateToUser(messageContent.RequesterUID);
            amountToDonate = amountCardInfo.CardsAmount;

            // Example: 3 received of 10 required shows "3/10" and gives progress 0.3, which is
            // used for fill, header and button.
            float progress = messageContent.RequestData.receivedCards / (float)messageContent.RequestData.requiredCards;
            this.progressBarFill.fillAmount = progress;
            SetHeaderText(progress);
            SetButtonInteractivity(progress, amountToDonate);
        }
    }

    #endregion GUIMessageContentData

    public void OnDonateButtonClick()
    {
        if (messageContent != null)
        {
            parent.MakeDonation(messageContent.RequesterUID, amountToDonate, OnDonateSucces);
        }
    }

    private void SetButtonInteractivity(float progress, float amountToDonate)
    {
        // The label leaves out the amount when there is nothing to donate or the request is the
        // local user's own.
        if (amountToDonate <= 0 || messageContent.RequesterUID == User.LocalUser.UserId)
        {
            buttonLabel.text = Foundation.LocalizationService.Instance.Get("CLANS_DONATE");
        }
        else
        {
            buttonLabel.text = string.Format(Foundation.LocalizationService.Instance.Get("CLANS_DONATE_AMOUNT"), amountToDonate);
        }

        buttonImage.gameObject.SetActive(true);
        rewardIcon.SetActive(false);

        // The local user's own request hides the button outright. The other branches only enable
        // or disable it.
        if (messageContent.RequesterUID == User.LocalUser.UserId)
        {
            this.donateInteractable.gameObject.SetActive(false);
        }
        else if(messageContent.RequestData.requestFinishDate < TimeManager.CurrentTime
            || amountToDonate <= 0 || progress >= 1)
        {
            buttonImage.material = disabledMaterial;
            this.donateInteractable.Interactable = false;
        }
        else if (progress < 1)
        {
            buttonImage.material = null;
            this.donateInteractable.Interactable = true;
        }
    }

    private void SetHeaderText(float progress)
    {
        // Expiry is checked before progress, so a full request past its finish date still reads as
        // expired.
        if (messageContent.RequestData.requestFinishDate < TimeManager.CurrentTime)
        {
            progressBarHeader.text = Foundation.LocalizationService.Instance.Get("CLANS_DONATE_EXPIRED");
        }
        else if (progress < 1)
        {
            progressBarHeader.text = Foundation.LocalizationService.Instance.Get("CLANS_DONATE_PROGRESS");
        }
        else
        {
            progressBarHeader.text = Foundation.LocalizationService.Instance.Get("CLANS_DONATE_COMPLETE");
        }
    }

    private void OnDonateSucces(int amount)
    {
        if (PersistentSingleton<ClanManager>.instance.IsLocalUserClanInitialized)
        {
            // The local member's given-card count is raised by the amount the server accepted.
            var clanMemberData = PersistentSingleton<ClanManager>.instance.LocalUserClan.clanMembers[User.LocalUser.UserId];
            if (clanMemberData != null)
            {
                clanMemberData.givenCards += amount;
            }
        }

        StartCoroutine(ClaimReward());
    }

    private System.Collections.IEnumerator ClaimReward()
    {
        // Waits one frame before looking up the donation's global response, which is then taken as
        // the first one of the DonateCardsClan type.
        yield return null;

        RequestAndGlobalResponse rgr = PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(Core.Enums.RequestType.DonateCardsClan, true);

        // The experience animation starts at this module's screen position.
        var animDetails = new PlayerHUD.GlobalResponseAnimDetails(Core.Enums.GlobalResponseType.UserExp, new HUDBarsAnimate.AnimDetails { newAnimStartPos = GetComponent<RectTransform>().position });
        SingletonObservableBehaviour<PlayerHUD>.instance.HandleRGR(rgr, new System.Collections.Generic.List<PlayerHUD.GlobalResponseAnimDetails> { animDetails });
    }
}
