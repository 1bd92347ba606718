/*
 * Lets a player file a support ticket with a category, an email, a description and an optional
 * screenshot, and posts it as a form to a ticket endpoint. Input handlers store each value and
 * hide that field's error flag. OnSendClicked validates all three fields, and only when they pass
 * does SendTicket build a ticket id, report the start to analytics and run the upload coroutine. A
 * loading throbber waits on a local flag that the coroutine or the picker callback sets when done.
 * After a successful send the description, screenshot and category are cleared, while the email is
 * kept for the next ticket.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Core.Enums;
using Foundation;
using Foundation.Databinding;
using UnityEngine;
using TMPro;
using System.Text.RegularExpressions;
using UnityEngine.UI;

/// <summary>
/// Support panel.
/// </summary>
public class SupportPanel : ObservableBehaviour
{
    #region Private Fields

    [SerializeField] public TMP_InputField emailField;
    [SerializeField] public TMP_InputField descriptionField;
    [SerializeField] public TMP_Dropdown categoryDropdown;
    [SerializeField] public TextMeshProUGUI textArea;

    private string emailAddress;
    private string ticketDescription;
    private bool isScreenshotAvailable;
    private bool isCategoryErrorVisible;
    private bool isEmailErrorVisible;
    private bool isReportErrorVisible;
    /// <summary>
    /// The texture and its encoded bytes are set and cleared together by ShowFloatingText and
    /// ClearTicket. The texture's presence decides whether the bytes are attached.
    /// </summary>
    private Texture2D screenshot;
    private byte[] screenShotInBytes;
    private string sendTicketDateISO;
    private string ticketId;
    private int selectedCategory;
    private bool isEmailValid;

    #endregion

    #region Public Properties

    public bool IsScreenshotAvailable
    {
        get
        {
            return isScreenshotAvailable;
        }

        set
        {
            isScreenshotAvailable = value;
            NotifyProperty("IsScreenshotAvailable", IsScreenshotAvailable);
        }
    }

    public bool IsCategoryErrorVisible
    {
        get
        {
            return isCategoryErrorVisible;
        }

        set
        {
            isCategoryErrorVisible = value;
            NotifyProperty("IsCategoryErrorVisible", IsCategoryErrorVisible);
        }
    }

    public bool IsEmailErrorVisible
    {
        get
        {
            return isEmailErrorVisible;
        }

        set
        {
            isEmailErrorVisible = value;
            NotifyProperty("IsEmailErrorVisible", IsEmailErrorVisible);
        }
    }

    public bool IsReportErrorVisible
    {
        get
        {
            return isReportErrorVisible;
        }

        set
        {
            isReportErrorVisible = value;
            NotifyProperty("IsReportErrorVisible", IsReportErrorVisible);
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Raises the category changed event.
    /// </summary>
    /// <param name="value">Value.</param>
    public void OnCategoryChanged(int value)
    {
        selectedCategory = value;
        IsCategoryErrorVisible = false;
    }

    /// <summary>
    /// Raises the email changed event.
    /// </summary>
    /// <param name="value">Value.</param>
    public void OnEmailChanged(string value)
    {
        emailAddress = value;
        IsEmailErrorVisible = false;
    }

    /// <summary>
    /// Raises the description changed event.
    /// </summary>
    /// <param name="value">Value.</param>
    public void OnDescriptionChanged(string value)
    {
        ticketDescription = value;
        IsReportErrorVisible = false;
    }

    /// <summary>
    /// Raises the drop down BG clicked event.
    /// </summary>
    public void OnDropDownBGClicked()
    {
        categoryDropdown.Hide();
    }

    #endregion

    #region Private Methods

    private void Start()
    {
        textArea.enableWordWrapping = true;
        GenerateCategories();

        // A stored address is restored here; it is saved only after passing the email check during
        // a send.
        if (PlayerPrefsManager.HasKey("userEmailAddress"))
        {
            emailAddress = PlayerPrefsManager.GetString("userEmailAddress");
            emailField.text = emailAddress;
        }
    }

    /// <summary>
    /// Clears the ticket.
    /// </summary>
    private void ClearTicket()
    {
        descriptionField.text = string.Empty;
        ticketDescription = string.Empty;
        // emailAddress is left as it is, so the next ticket reuses it.
        screenshot = null;
        screenShotInBytes = null;
        IsScreenshotAvailable = false;

        ResetCategories();

        IsCategoryErrorVisible = false;
        IsEmailErrorVisible = false;
        IsReportErrorVisible = false;
    }

    /// <summary>
    /// Sends the ticket.
    /// </summary>
    private void SendTicket()
    {
        sendTicketDateISO = TimeManager.CurrentUTCTime.ToISOString();
        // The id joins the user id, an underscore and the ISO send time, and it tags the started,
        // finished and failed analytics events for this ticket.
        ticketId = User.LocalUser.UserId + "_" + sendTicketDateISO;

        AnalyticsManager.SendReportBugState(ticketId, AnalyticsActionState.Started);

        Debug.Log("Reporting ticket " + ticketId);

        StartCoroutine(SendTicket_Coroutine());
    }

    /// <summary>
    /// Sends the ticket.
    /// </summary>
    private IEnumerator SendTicket_Coroutine()
    {
        bool requestCompleted = false;

        // The throbber polls the closure, so setting requestCompleted after the request returns
        // releases it whether the send succeeded or failed.
        LoadingThrobber.instance.WaitFor(() => requestCompleted);

        WWWForm form = new WWWForm();

        // The dropdown index is cast back to SupportCategory, so the dropdown order must match the
        // enum's values.
        form.AddField("title", ((SupportCategory)selectedCategory).ToString());
        form.AddField("email", emailAddress);
        if (IsEmailValid())
        {
            PlayerPrefsManager.SetString("userEmailAddress", emailAddress);
        }
        form.AddField("description", ticketDescription);
        form.AddField("userId", User.LocalUser.UserId);
        form.AddField("userName", User.LocalUser.Name);
        form.AddField("region", GameWebConfig.instance.Data.serverCode);
        form.AddField("platform", Application.platform.ToString());
        form.AddField("version", VersionManager.VersionInfo.buildVersion);
        form.AddField("store", VersionManager.VersionInfo.storeTarget.ToString());
        form.AddBinaryData("log", Encoding.UTF8.GetBytes(LogCatcher.FullLog.ToString()), "log.txt");

        // A Unity object converts to false when no texture is set, so no screenshot part is sent
        // in that case.
        if (screenshot)
        {
            form.AddBinaryData("screenshot", screenShotInBytes, "screenshot.jpg");
        }

        string url = URLMappings.DynamicURL + "reportTicket.php";

        // A stored override URL replaces the default endpoint entirely.
        if (PlayerPrefsManager.HasKey("devTestOTRSUrl"))
        {
            url = PlayerPrefsManager.GetString("devTestOTRSUrl");
        }

        var www = new WWW(url, form);

        yield return www;

        requestCompleted = true;

        // A non-empty error string marks failure, and the ticket is cleared only on success so the
        // user can retry with the same input.
        if (!string.IsNullOrEmpty(www.error))
        {
            OnSendTicketFailed(www.error);
        }
        else
        {
            OnSendTicketSuccess();
            ClearTicket();
        }
    }

    private void OnSendTicketSuccess()
    {
        FloatingText.instance.Show(string.Format("Your ticket was successfully reported!"), Color.green);

        AnalyticsManager.SendReportBugState(ticketId, AnalyticsActionState.Finished);
    }

    private void OnSendTicketFailed(string error)
    {
        // Errors beginning with 413, the HTTP status for an oversized request body, get the
        // screenshot-size message. ShowFloatingText also passes "413" when the encoded image is
        // over its limit.
        if (error.StartsWith("413"))
        {
            FloatingText.instance.Show(string.Format("The attached screenshot is too large!"), Color.red);
            Debug.LogError("The attached screenshot is too large!");
        }
        else
        {
            FloatingText.instance.Show(string.Format("Ticket reporting failed!"), Color.red);
            Debug.LogError(error);
        }

        AnalyticsManager.SendReportBugState(ticketId, AnalyticsActionState.Failed);
    }

    private bool IsEmailValid()
    {
        if (!string.IsNullOrEmpty(emailAddress))
        {
            // The match is case-insensitive and must cover the whole string; a null or empty
            // address returns false without matching.
            return Regex.IsMatch(emailAddress, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z", RegexOptions.IgnoreCase);
        }
        return false;
    }

    /// <summary>
    /// Generates the categories.
    /// </summary>
    private void GenerateCategories()
    {
        categoryDropdown.ClearOptions();

        List<string> options = new List<string>();
        // Adds one option per SupportCategory name; casting index i back to the enum pairs each
        // position with the value i. Keys are built as SUPPORT_CATEGORY_ plus the uppercased
        // member name.
        for (int i = 0; i < Enum.GetNames(typeof(SupportCategory)).Length; i++)
        {
            options.Add(LocalizationService.Instance.Get(("SUPPORT_CATEGORY_" + (SupportCategory)i).ToUpper()));
        }
        categoryDropdown.AddOptions(options);

        ResetCategories();
    }

    private void ResetCategories()
    {
        selectedCategory = 0;
        // The stored index and the dropdown's shown value are reset together, so validation and
        // the visible selection agree.
        categoryDropdown.value = 0;
        categoryDropdown.RefreshShownValue();
    }

    /// <summary>
    /// Validates the fields.
    /// </summary>
    /// <returns><c>true</c>, if fields was validated, <c>false</c> otherwise.</returns>
    private bool ValidateFields()
    {
        // Each check sets its own error flag before the combined result, so every failing field is
        // shown at once. Any index at or below PleaseSelect counts as no category.
        IsCategoryErrorVisible = selectedCategory <= (int)SupportCategory.PleaseSelect;
        IsEmailErrorVisible = !IsEmailValid();
        IsReportErrorVisible = string.IsNullOrEmpty(ticketDescription);

        return !IsCategoryErrorVisible && !IsEmailErrorVisible && !IsReportErrorVisible;
    }

    public void OnAttachScreenshotClicked()
    {
        bool requestCompleted = false;

        LoadingThrobber.instance.WaitFor(() => requestCompleted);

        // Both callbacks clear the throbber flag, and the actual handling runs in a coroutine so
        // encoding can wait for the end of the frame.
        ImageFromAlbumPicker.SelectFile(string.Empty, ImageFromAlbumPicker.ReduceQualityReason.ForTickets, image =>
        {
            requestCompleted = true;
            StartCoroutine(ShowFloatingText(true, image));
        }, () =>
        {
            requestCompleted = true;
            StartCoroutine(ShowFloatingText(false, null));
        });
    }

    private IEnumerator ShowFloatingText(bool result, Texture2D image)
    {
        if (result)
        {
            // Wait for the end of frame befor encoding the attachment.
            yield return new WaitForEndOfFrame();

            // Update attachment to match the size constraints
            screenShotInBytes = image.EncodeToJPG(50);
            // 1048576 bytes is 1 MiB. A larger JPEG at quality 50 is dropped and reported through
            // the same path as a server 413, which also sends a Failed analytics event for the
            // current ticketId.
            if (screenShotInBytes.Length > 1048576)
            {
                screenShotInBytes = null;
                screenshot = null;
                IsScreenshotAvailable = false;
                OnSendTicketFailed("413");
            }
            else
            {
                screenshot = image;
                IsScreenshotAvailable = true;
            }
        }
        else
        {
            FloatingText.instance.Show("Loading screenshot failed! Please try again.", Color.red);
        }
    }

    /// <summary>
    /// Raises the send clicked event.
    /// </summary>
    public void OnSendClicked()
    {
        if (ValidateFields())
        {
            SendTicket();
        }
        else
        {
            // ValidateFields has already set the per-field error flags; this adds a general
            // message on top.
            FloatingText.instance.Show(string.Format("Please fill in all fields!"), Color.red);
        }

    }

    #endregion

}
