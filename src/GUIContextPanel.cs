/*
 * Singleton context menu that builds one button panel per entry of a data model's preset, sizes
 * itself to the button list and places itself at the requested position, clamped inside the
 * canvas. Init subscribes to pointer-down events and to the button list's layout updates, and each
 * layout update recomputes height, position, horizontal mirroring and the spike offset. A press
 * that misses the panel raises onPanelCancel and hides it, and a button click raises
 * onAnyButtonClick and hides it. Prepare must follow Init, since it fills the list Init creates.
 */
using Core.Enums;
using Foundation.Tasks;
using System;
using UIPro;
using UnityEngine;
using UnityEngine.EventSystems;

[DefaultValueOnAppResetClass]
public class GUIContextPanel : GUIViewModel
{
    public ProListHelper buttonsPLH;

    public event Action onPanelShow;
    public event Action onPanelHide;
    public event Action onPanelCancel;
    public event Action<GUIContextPanelButton> onAnyButtonClick;

    private static GUIContextPanel instance;
    /// <summary>
    /// Reading Instance runs Init on a panel that is not yet initialised, so ReInit followed by any
    /// access rebuilds subscriptions and the button list.
    /// </summary>
    public static GUIContextPanel Instance
    {
        get
        {
            if (instance != null && !instance.isInited)
            {
                instance.Init(null);
            }
            return instance;
        }
    }

    private GUIContextPanelDataModel dataModel;

    private ProList<GUIContextPanelButtonPanel> buttons;

    private Vector2 minPosition;
    private Vector2 maxPosition;

    private RectTransform buttonsRT;
    private ProContentSizeFitter buttonsContentSizeFitter;

    private Vector3 spikePosition;
    public Vector3 SpikePosition
    {
        get
        {
            return spikePosition;
        }
        set
        {
            spikePosition = value;
            NotifyProperty("SpikePosition", SpikePosition);
        }
    }

    protected override void Awake()
    {
        // Accessing Instance here may first run Init on the older panel; its GameObject is then
        // destroyed at once, and this component becomes the singleton before base.Awake runs.
        if (Instance != null && Instance != this)
        {
            DestroyImmediate(Instance.gameObject);
        }
        instance = this;

        base.Awake();

        buttonsRT = buttonsPLH.GetComponent<RectTransform>();
        buttonsContentSizeFitter = buttonsPLH.GetComponent<ProContentSizeFitter>();
    }
    private void Start()
    {
        Init(null);
        Hide();
    }
    public void ReInit()
    {
        isInited = false;
    }
    public override void Init(GUIViewModel parent)
    {
        base.Init(parent);

        // Removing each handler before adding it keeps exactly one subscription when Init runs
        // more than once.
        PointerController.instance.eventMainPointerDown -= EventMainPointerDown;
        PointerController.instance.eventMainPointerDown += EventMainPointerDown;

        buttonsContentSizeFitter.onUpdateVerticalLayout -= SetProperPanelSizeAndPosition;
        buttonsContentSizeFitter.onUpdateVerticalLayout += SetProperPanelSizeAndPosition;

        // A repeat Init clears and disposes the previous list before binding a new one to
        // buttonsPLH.
        if (buttons != null)
        {
            buttons.Clear(true);
            buttons.Dispose();
        }
        buttons = new ProList<GUIContextPanelButtonPanel>(buttonsPLH);
    }

    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);
        this.dataModel = (GUIContextPanelDataModel)dataModel;
        this.dataModel.PanelPreset.Prepare();
        PrepareButtons();
    }

    public override void UpdateView()
    {
        base.UpdateView();

        foreach (var button in buttons)
        {
            button.UpdateView();
        }
    }

    public override void Show()
    {
        base.Show();

        if (onPanelShow != null)
        {
            onPanelShow();
        }
    }

    public override void Hide()
    {
        base.Hide();

        if (onPanelHide != null)
        {
            onPanelHide();
        }
    }

    public override void Dispose()
    {
        base.Dispose();

        if (instance == this)
        {
            instance = null;
        }
        if (PointerController.instance)
        {
            PointerController.instance.eventMainPointerDown -= EventMainPointerDown;
        }
        if (buttonsContentSizeFitter)
        {
            buttonsContentSizeFitter.onUpdateVerticalLayout -= SetProperPanelSizeAndPosition;
        }
        buttons.Clear(true);
        buttons.Dispose();
        buttons = null;

        dataModel = null;

        buttonsRT = null;
        buttonsContentSizeFitter = null;
    }

    public void OnAnyButtonClick(GUIContextPanelButton contextPanelButton)
    {
        // Listeners run before Hide, while the panel is still shown.
        if (onAnyButtonClick != null)
        {
            onAnyButtonClick(contextPanelButton);
        }
        Hide();
    }

    private void PrepareButtons()
    {
        // Existing panels are recycled first, so the list then holds one panel per preset button,
        // each initialised with this panel as parent.
        buttons.RecycleAll();

        foreach (var contextPanelButton in dataModel.PanelPreset.buttons)
        {
            var panel = buttons.AddNew(Vector3.zero, default(Quaternion));
            panel.Init(this);
            panel.Prepare(contextPanelButton);
        }
    }

    private void EventMainPointerDown(int pointerId, Vector2 screenPos)
    {
        if (PointerController.instance == null || PointerController.instance.currentPointers == null
            || PointerController.instance.currentPointers[pointerId] == null || PointerController.instance.currentPointers[pointerId].guiObjectsHit == null)
        {
            return;
        }

        bool isObjectClicked = false;
        // Only a hit whose GameObject is this panel's own counts as inside; any other set of hits,
        // including none, cancels and hides.
        foreach (var hit in PointerController.instance.currentPointers[pointerId].guiObjectsHit)
        {
            if (hit.gameObject == this.gameObject)
            {
                isObjectClicked = true;
                break;
            }
        }

        if (!isObjectClicked)
        {
            if(onPanelCancel != null)
            {
                onPanelCancel();
            }
            Hide();
        }
    }

    /// <summary>
    /// Runs on each vertical layout update of the button list: the panel takes the list's height,
    /// then its position is clamped to the bounds from CalculateMinMaxPositions.
    /// </summary>
    private void SetProperPanelSizeAndPosition()
    {
        RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, buttonsRT.sizeDelta.y);
        CalculateMinMaxPositions();
        float xPos = dataModel.PanelPosition.x;
        float yPos = dataModel.PanelPosition.y;
        // Spike offset is how far the requested y lies outside the bounds: with minPosition.y 100
        // and a requested y of 60 it is -40 while the panel moves up to 100.
        float spikeYPosition = yPos < minPosition.y ? yPos - minPosition.y : yPos > maxPosition.y ? yPos - maxPosition.y : 0f;
        xPos = xPos < minPosition.x ? minPosition.x : xPos;
        // x is clamped only on the left; past maxPosition.x the panel and button list get a
        // negative x scale, mirroring them, and otherwise the scale is made positive again.
        if (xPos > maxPosition.x)
        {
            RectTransform.localScale = new Vector3(-Mathf.Abs(RectTransform.localScale.x), RectTransform.localScale.y, RectTransform.localScale.z);
            buttonsRT.localScale = new Vector3(-Mathf.Abs(buttonsRT.localScale.x), buttonsRT.localScale.y, buttonsRT.localScale.z);
        }
        else
        {
            RectTransform.localScale = new Vector3(Mathf.Abs(RectTransform.localScale.x), RectTransform.localScale.y, RectTransform.localScale.z);
            buttonsRT.localScale = new Vector3(Mathf.Abs(buttonsRT.localScale.x), buttonsRT.localScale.y, buttonsRT.localScale.z);
        }
        yPos = yPos < minPosition.y ? minPosition.y : yPos > maxPosition.y ? maxPosition.y : yPos;
        RectTransform.anchoredPosition = new Vector2(xPos, yPos);
        // The spike keeps a fixed local x of -204; only its y follows the clamp.
        SpikePosition = new Vector3(-204, spikeYPosition);
    }

    private void CalculateMinMaxPositions()
    {
        // Offsets from the pivot to the panel's edges: width 400 with pivot x 0.5 gives 200 each
        // side, so minPosition.x is 250 with the 50 margin, and on a 1920-wide canvas
        // maxPosition.x is 1720.
        Vector2 leftBottomCornerOffset = new Vector2(RectTransform.pivot.x * RectTransform.sizeDelta.x,
            RectTransform.pivot.y * RectTransform.sizeDelta.y);
        Vector2 rightTopCornerOffset = new Vector2((1f - RectTransform.pivot.x) * RectTransform.sizeDelta.x,
            (1f - RectTransform.pivot.y) * RectTransform.sizeDelta.y);

        minPosition = new Vector2(leftBottomCornerOffset.x + 50, leftBottomCornerOffset.y);
        maxPosition = new Vector2(((int)GUICommon.instance.canvasRT.sizeDelta.x - rightTopCornerOffset.x), ((int)GUICommon.instance.canvasRT.sizeDelta.y - rightTopCornerOffset.y));
    }
}
