/*
 * Shows popups one at a time through a single generic popup view. PopupMessage carries the text,
 * image, button labels and callbacks, and each of OK, Accept and Cancel runs its own callback and
 * then the shared close event. PopupWindow is a scene singleton that indexes its inspector-defined
 * messages by PopupCase on Awake. It either shows a message at once or queues it, and each Update
 * shows the next queued message once the view reports no current message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Foundation.Tasks;
using Foundation.Databinding;

//Helper class to get parameters
[Serializable]
public class PopupMessage : ObservableObject
{
    public event Action OnCloseGenericEvent;

    #pragma warning disable RECS0165    // Asynchronous methods should return a Task instead of void

    /// <summary>
    /// This property has only a setter, and each assignment adds a subscriber to the close event
    /// rather than replacing earlier ones, so several handlers can stack.
    /// </summary>
    public Action onClose { set { OnCloseGenericEvent += value; } }

    #pragma warning restore RECS0165

    [HideInInspector]
    public string Name;

    public PopupCase popupCase;
    public string Title;

    public string textContent;
    public Sprite ImageContent;

    public Action onOK;
    public Action onAccept;
    public Action onCancel;

    public string OKText;
    public string CancelText;
    public string AcceptText;

    /// <summary>
    /// Each button and section is shown only when its text or image is set; for example, an empty
    /// CancelText hides Cancel.
    /// </summary>
    public bool ShowOK { get { return OKText.IsNotNullOrEmpty(); } }
    public bool ShowAccept { get { return AcceptText.IsNotNullOrEmpty(); } }
    public bool ShowCancel { get { return CancelText.IsNotNullOrEmpty(); } }
    public bool ShowTitle { get { return Title.IsNotNullOrEmpty(); } }
    public bool ShowImage { get { return ImageContent != null; } }
    public bool ShowTextContent { get { return textContent.IsNotNullOrEmpty(); } }

    public bool ShowClose;

    public Color TitleColor
    {
        get { return ColorsManager.Brown; }
    }
    public PopupMessage()
    {

    }
    /// <summary>
    /// Copies the fields and callback references, but not the subscribers of the close event, so
    /// the clone starts with none.
    /// </summary>
    public PopupMessage(PopupMessage toClone)
    {
        popupCase = toClone.popupCase;
        Name = toClone.Name;
        Title = toClone.Title;
        textContent = toClone.textContent;
        ImageContent = toClone.ImageContent;
        OKText = toClone.OKText;
        AcceptText = toClone.AcceptText;
        CancelText = toClone.CancelText;
        ShowClose = toClone.ShowClose;

        onOK = toClone.onOK;
        onAccept = toClone.onAccept;
        onCancel = toClone.onCancel;
    }

    /// <summary>
    /// The specific callback runs first, then the close event.
    /// </summary>
    public void OK()
    {
        if (onOK != null)
            onOK();

        if (OnCloseGenericEvent != null)
            OnCloseGenericEvent();
    }

    public void Accept()
    {
        if (onAccept != null)
            onAccept();

        if (OnCloseGenericEvent != null)
            OnCloseGenericEvent();
    }
    public void Cancel()
    {
        if(onCancel != null)
             onCancel();

        if (OnCloseGenericEvent != null)
            OnCloseGenericEvent();
    }
    //Internally used - do not use
    public void Close()
    {
        if (OnCloseGenericEvent != null)
            OnCloseGenericEvent();
    }
}

/// <summary>
/// Wrapper for Generic Popup
/// </summary>
public class PopupWindow : GUIBasePopupWindow
{
    [SerializeField]
    PopupMessage[] predefinedMessages;

    public GUICommonGenericPopup genericPopup;

    public static PopupWindow instance;
	
    #region VariablesAndProperties
    public Dictionary<PopupCase, PopupMessage> popupCaseDict;

    private Queue<PopupMessage> messageQueue = new Queue<PopupMessage>();

    private Vector2 sizeWithImage = new Vector2(1200f, 900f);
    private Vector2 sizeWithoutImage = new Vector2(1200f, 500f);
    private Vector2 windowSize;
    public Vector2 WindowSize
    {
        get
        {
            return windowSize;
        }
        set
        {
            windowSize = value;
            NotifyProperty("WindowSize", WindowSize);
        }
    }

    private PopupMessage _currentPopupMessage;
    public PopupMessage CurrentPopupMessage
    {
        get
        {
            // Reads from the generic popup view, so queueing decisions follow what the view itself
            // reports as displayed.
            return genericPopup.CurrentPopupMessage;
        }
    }

    public bool IsAfkOrDCPopupShown
    {
        get
        {
            // True only for the AfkDisconnect and GeneralNetProblem cases.
            return instance.CurrentPopupMessage != null && (instance.CurrentPopupMessage.popupCase == PopupCase.AfkDisconnect || instance.CurrentPopupMessage.popupCase == PopupCase.GeneralNetProblem);
        }
    }

    public bool DisplayPopup
    {
        get
        {
            return _currentPopupMessage != null;
        }
    }

    #endregion

    #region PublicStaticMethods

    /// <summary>
    /// Logs and returns when no instance has run Awake yet.
    /// </summary>
    public static void Show(PopupMessage popup)
    {
        if (instance == null)
        {
            Debug.LogError("Null PopupWindow instance");
            return;
        }

        instance.ShowPopup(popup);

        return;
    }

    /// <summary>
    /// Shows the predefined popup for the given case, optionally overriding its callbacks.
    /// </summary>
    /// <param name="popupCase"></param>
    /// <param name="onOk"></param>
    /// <param name="onAccept"></param>
    /// <param name="onCancel"></param>
    /// <param name="putOnQueue"></param>
    public static PopupMessage Show(PopupCase popupCase, System.Action onOk = null, System.Action onAccept = null, System.Action onCancel = null, bool putOnQueue = true)
    {
        if (instance == null)
        {
            Debug.LogError("Null PopupWindow instance");
            return null;
        }

        return instance.ShowPopup(popupCase, onOk, onAccept, onCancel, putOnQueue);
    }

    /// <summary>
    /// Closes the current popup, if there is any.
    /// </summary>
    public void CloseCurrentPopup()
    {
        if (instance != null && instance.CurrentPopupMessage != null)
        {
            genericPopup.Hide();
        }
    }
    #endregion

    #region PublicMethods
    public PopupMessage Get(PopupCase popupCase)
    {
        PopupMessage popup = null;
        // Returns the shared predefined message itself, or null after logging when the case is not
        // defined.
        if (!popupCaseDict.TryGetValue(popupCase, out popup))
        {
            Debug.LogError("PopupCase: " + popupCase + " has not been defined in PopupWindow");
        }

        return popup;
    }

	public PopupMessage ShowPopup(PopupCase popupCase, System.Action onOk = null, System.Action onAccept = null, System.Action onCancel = null, bool putOnQueue = true)
    {
        PopupMessage popup = null;

        // Non-null callbacks are written into the shared predefined message, so they stay on that
        // case for later shows until replaced, and null arguments leave earlier callbacks in
        // place.
        if (popupCaseDict.TryGetValue(popupCase, out popup))
        {
            if (onOk != null)
                popup.onOK = onOk;
            if (onAccept != null)
                popup.onAccept = onAccept;
            if (onCancel != null)
                popup.onCancel = onCancel;

            ShowPopup(popup, putOnQueue);
		}
		else
		{
            Debug.LogError("PopupCase: " + popupCase + " has not been defined in PopupWindow");
        }

        return popup;
	}

    /// <summary>
    /// Shows given popup. Enqueues the popup if there is currently an active popup or if there are other popups on queue.
    /// </summary>
    /// <param name="popup">Popup to be shown.</param>
    /// <param name="putOnQueue">If true, the popup will be queued if there are other popups being shown. Otherwise, it will be ignored.</param>
    public void ShowPopup(PopupMessage popup, bool putOnQueue = true)
    {
        // Shows the popup at once only when nothing is displayed and the queue is empty, so queued
        // popups keep their order. Otherwise it queues the popup, or drops it when putOnQueue is
        // false.
        if (messageQueue.Count == 0 && CurrentPopupMessage == null)
        {
            genericPopup.Show(popup);
        }
        else if (putOnQueue)
        {
            messageQueue.Enqueue(popup);
        }

        // Size comes from the passed popup: 1200x900 with an image, 1200x500 without.
        WindowSize = popup.ImageContent != null ? sizeWithImage : sizeWithoutImage;
    }
    #endregion
    #region UnityEventFunctions

    protected override void Awake()
    {
        // The instance is set before base.Awake and before the dictionary is built, so static Show
        // calls find it from here on.
        instance = this;
        base.Awake();

        popupCaseDict = new Dictionary<PopupCase, PopupMessage>();
        foreach (PopupMessage popup in predefinedMessages)
        {
            // Index assignment means a later entry with the same case replaces an earlier one
            // instead of throwing.
            popupCaseDict[popup.popupCase] = popup;
        }
    }

    private void Update()
    {
        // A queued popup is shown, in order, once nothing is displayed.
        if (messageQueue.Count > 0 && CurrentPopupMessage == null)
        {
            // At most one queued message is dequeued per frame.
            genericPopup.Show(messageQueue.Dequeue());
        }
    }
    #endregion
}
