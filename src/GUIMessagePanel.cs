/*
 * Displays one chat message: sender, age, text and an optional content module, and sizes its
 * layout element to fit. UpdatePanel fills the text and, the first time content appears, loads a
 * help-request or clan-request module under moduleParent. Later calls pass new content to the
 * existing module instead. Module actions such as donations, join accepts and rejects are
 * forwarded to the owning chat. Panel height comes from the text line count, the module height and
 * a fixed 90-unit margin. ClearModules must run before the panel is reused for another message.
 */
using System;
using Core;
using Core.Chat;
using Core.Enums;
using UnityEngine;
using UnityEngine.UI;

public sealed class GUIMessagePanel : MonoBehaviour
{
    [SerializeField] Image senderProfilePicture = null;
    [SerializeField] TMPro.TextMeshProUGUI senderNick = null;
    [SerializeField] TMPro.TextMeshProUGUI messageAge = null;
    [SerializeField] TMPro.TextMeshProUGUI messageText = null;
    [SerializeField] RectTransform moduleParent = null;
    [SerializeField] LayoutElement layout = null;
    [SerializeField] RectTransform bottomBar = null;
    [SerializeField] Material blueTextMaterial;
    [SerializeField] Material brownTextMaterial;

    MessageData messageData;
    GUIMessageContentData contentData;


    /// <summary>
    /// Starts as the layout's designed minimum height. Each recalculation overwrites it with the
    /// last computed height, and ClearModules resets the layout to it.
    /// </summary>
    float baseHeight;
    /// <summary>
    /// Height of the attached module, or zero when no module is present.
    /// </summary>
    float aditionalHeight;

    public GUIMessageContentData ContentData { get => contentData; }

    public MessageData Message { get => messageData; }


    GUIBuildInGameChat parent;

    private void Awake()
    {
        this.baseHeight = layout.minHeight;
    }

    public void UpdatePanel(GUIBuildInGameChat parent, MessageData newMessageData)
    {
        // A null message leaves the panel showing whatever it displayed before.
        if (newMessageData == null)
        {
            return;
        }

        this.parent = parent;

        messageData = newMessageData;

        senderNick.text = messageData.SenderNick;
        messageAge.text = messageData.MessageAge;
        messageText.text = messageData.MessageText;

        // A module is built only when content exists and none is attached yet. Content types other
        // than the two handled get no module.
        if (messageData.Content != null && contentData == null)
        {
            switch (messageData.Content.ContentType)
            {
                case MessageContentType.HelpRequest:
                    AddHelpRequestModule();
                    break;
                case MessageContentType.ClanRequest:
                    AddClanRequestModule();
                    break;
            }
        }
        else if (contentData != null)
        {
            // The existing module is refreshed in place, so the panel must be cleared before
            // content of a different type arrives.
            contentData.UpdateData(this, messageData.Content);
        }

        // Own messages are detected by matching the sender nick to the local user's name, not by
        // id.
        if (messageData.SenderNick == User.LocalUser.Name)
        {
            messageText.fontSharedMaterial = blueTextMaterial;
        }
        else
        {
            messageText.fontSharedMaterial = brownTextMaterial;
        }
    }


    /// <summary>
    /// A call with only two arguments binds to the overload above, not this one, so only calls
    /// passing isLast resize the panel here.
    /// </summary>
    public void UpdatePanel(GUIBuildInGameChat parent, MessageData newMessageData, bool isLast = false)
    {
        UpdatePanel(parent, newMessageData);
        UpdateBottomBar(isLast);
    }

    public void UpdateBottomBar(bool isLast)
    {
        // The separator bar is hidden under the last message.
        bottomBar.gameObject.SetActive(!isLast);
        RecalculatePanelSize();
    }


    public void UpdateMessageAge()
    {
        if (messageData == null)
            return;

        messageAge.text = messageData.MessageAge;
    }


    //Po opuszczeniu czatu koniecznie wyczyscic czat ze wszystkich panelow
    //Upon exiting the chat, make sure to clear all panels of the chat
    public void ClearModules()
    {
        // Destroys every module instance and resets the height so a reused panel starts without
        // content.
        foreach (Transform child in moduleParent)
        {
            Destroy(child.gameObject);
        }
        contentData = null;
        aditionalHeight = 0f;
        this.layout.minHeight = this.layout.preferredHeight = baseHeight;
    }


    public void MakeDonation(string requesterUid, int amountToDonate, Action<int> successCallback)
    {
        parent.MakeDonation(requesterUid, amountToDonate, successCallback);
    }


    public void AcceptJoinRequest(string requesterUid)
    {
        parent.AcceptJoinRequest(requesterUid);
    }

    public void RejectJoinRequest(string requesterUid)
    {
        parent.RejectJoinRequest(requesterUid);
    }

    #region Modules
    private void AddHelpRequestModule()
    {
        // The module prefab is instantiated under moduleParent, and its rect height is added to
        // the panel.
        var prefab = Singleton<GUIBuild>.instance.AssetList.GetPrefab("HelpRequestModule");
        var moduleObject = AssetPool.LoadPrefabInstanceForGUI(prefab, AssetType.HelpRequestModule, Vector3.zero, Quaternion.identity, moduleParent);
        contentData = moduleObject.GetComponent<GUIMessageContentDataHelpRequest>();
        contentData.UpdateData(this, messageData.Content);

        ResizePanel((moduleObject.transform as RectTransform).rect.height);
    }

    private void AddClanRequestModule()
    {
        var prefab = Singleton<GUIBuild>.instance.AssetList.GetPrefab("ClanRequestModule");
        var moduleObject = AssetPool.LoadPrefabInstanceForGUI(prefab, AssetType.ClanRequestModule, Vector3.zero, Quaternion.identity, moduleParent);
        contentData = moduleObject.GetComponent<GUIMessageContentDataClanRequest>();
        contentData.UpdateData(this, messageData.Content);

        ResizePanel((moduleObject.transform as RectTransform).rect.height);
    }
    #endregion Modules

    #region LayoutElement

    private void ResizePanel(float sizeDelta = 0f)
    {
        aditionalHeight = sizeDelta;
        RecalculatePanelSize();
    }

    private void RecalculatePanelSize()
    {
        // Example: line number 2 and font size 20 give a text height of 60. With a 120-high module
        // the height is 90 + 60 + 120 = 270, and the module sits at y = -70 - 60 = -130.
        float textHeight = (messageText.LineNumber + 1) * messageText.fontSize;
        float height = 90.0f + textHeight + aditionalHeight;
        baseHeight = layout.minHeight = layout.preferredHeight = height;


        var bottomBarPosition = bottomBar.anchoredPosition;
        bottomBarPosition.y = 0.0f;
        bottomBar.anchoredPosition = bottomBarPosition;

        var modulePosition = moduleParent.anchoredPosition;
        modulePosition.y = -70.0f - textHeight;
        moduleParent.anchoredPosition = modulePosition;
    }
    #endregion LayoutElement

    public void ShowUserProfileWindow()
    {
        // The local user's profile is built from local data. Other senders are fetched
        // asynchronously, and a failed fetch only logs a warning.
        if (messageData.SenderId == User.LocalUser.UserId)
        {
            ViewProfile(new UserProfile(User.LocalUser, User.LocalUser.GetCurrentClanMemberData()));
        }
        else
        {
            PersistentSingleton<UserProfileManager>.instance.GetUserProfile(messageData.SenderId, newUserProfile =>
            {
                ViewProfile(newUserProfile);
            }, () =>
            {
                Debug.LogWarning("Unable to fetch user profile in chat");
            }, true);
        }
    }

    private void ViewProfile(UserProfile userProfile)
    {
        // The flag is set before navigating to the clan menu's player profile view.
        Singleton<GUIBuild>.instance.inGameChat.IsPlayerProfileToBeShown = true;

        var mode = new GUIBuildClanMenu.ClanWindowModeParameters(ClanMenuType.PlayerProfile, new GUIBuildClanMenuPlayerProfileMenuDataModel(Singleton<GUIBuild>.instance.MainMenuController, userProfile.User, userProfile.ClanMemberData));

        Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.ClanMenu, mode);
    }
}
