using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

/* Classic Unity button, but without transitions and with ability to select and deselect it programmatically. 
 If you need more - feel free to modify it (again, we don't recommend using code for animation) */
[RequireComponent(typeof(Image))]
[RequireComponent(typeof(Button))]
public class ButtonStatesHelper : MonoBehaviour
{
    /// <summary>
    /// When false, clicks never change the selected look and callers drive SelectButton themselves.
    /// </summary>
    public bool selfHandledClick = true;

    // Patterns (start animations on click)
    public Sprite pressedImage;
    public Sprite selectedImage;
    /// <summary>
    /// If left empty, disabling shows a null sprite.
    /// </summary>
    public Sprite disabledImage;

    // For text
    public TextMeshProUGUI text;  // if not null, change color of this text
    public Color textPressedColor = new Color(1f, 1f, 1f, 1f);
    public Color textSelectedColor = new Color(1f, 1f, 1f, 1f);
    public Color textDisabledColor = new Color(0.6627f, 0.6627f, 0.6627f, 1f);

    // Private
    private Button button;
    private Image image;
    /// <summary>
    /// Overwritten in Awake from the text colour when text is assigned.
    /// </summary>
    private Color textNormalColor = new Color(1f, 1f, 1f, 1f);
    private Sprite normalImage;
    /// <summary>
    /// Sprite to show while interactable. The disabled sprite replaces it only on screen.
    /// </summary>
    private Sprite currentImage;
    private Color textCurrentColor;
    private bool isClicked;
    private ButtonStatesGroup group;
    private bool interactableCache;
    private bool? interactableStateSetBeforeInit;
    private int ix = -1;


    // Public functions
    public void SetInteractable(bool newInteractable)
    {
        // Only the remembered sprite changes here. It is applied right away only if the
        // interactable flag actually flips.
        currentImage = newInteractable ? normalImage : disabledImage;

        if (text)
            textCurrentColor = (newInteractable ? textNormalColor : textDisabledColor);

        // Before Awake the Button is not fetched yet, so the value is stored and applied in Start.
        if (!button)
        {
            // If button was not initialized: don't initialize it right now (because of further code: if(Button.interactable != interactableCache){ UpdateInteractableState(); } )
            // Instead: let's wait until Start() and Initialize it there.
            interactableStateSetBeforeInit = newInteractable;
            return;
        }

        button.interactable = newInteractable;
        if (button.interactable != interactableCache)
            UpdateInteractableState();
    }

    public void SetGroup(ButtonStatesGroup newGroup, int newIx)
    {
        group = newGroup;
        ix = newIx;
    }

    /* NOTE! Called by ButtonStatesGroup only! Not for general usage. Use SetGroup to set this */
    public void SelectButton()
    {
        image.sprite = selectedImage;
        currentImage = image.sprite;
        if (text) {
            text.color = textSelectedColor;
            textCurrentColor = text.color;
        }
        // Marks this button so a press elsewhere restores its selected sprite.
        isClicked = true;
    }

    /* NOTE! Called by ButtonStatesGroup only! Not for general usage. Use SetGroup to set this */
    public void DeselectButton()
    {
        // when deselected, set back the regular animation
        image.sprite = button.interactable ? normalImage : disabledImage;
        currentImage = normalImage;
        if (text) {
            text.color = button.interactable ? textNormalColor : textDisabledColor;
            textCurrentColor = textNormalColor;
        }
        isClicked = false;
    }

    // Unity functions
    void Awake()
    {
        image = GetComponent<Image>();
        button = GetComponent<Button>();

        // save image
        currentImage = normalImage = image.sprite;
        // save text color
        if (text)
            textCurrentColor = textNormalColor = text.color;

        // subscribe
        Singleton<PointerController>.instance.eventMainPointerDown += EventMainPointerDown;
        // Awake assumes the PointerController singleton already exists.
        Singleton<PointerController>.instance.eventMainPointerUp += EventMainPointerUp;
        button.onClick.AddListener(OnClick);

    }

    void Start()
    {
        if (interactableStateSetBeforeInit != null)
            button.interactable = (bool)interactableStateSetBeforeInit;

        // Always runs once so the cache matches the real flag.
        UpdateInteractableState();
    }

    void Update()
    {
        // UpdateInteractableState after a time 
        // because interactble state is not immediately set after Awake() and Start(). 
        // The time when it is set OR when a properties is changed - can't catch.
        // interactbleCache is made for faster Update() execution though.
        if (button.interactable != interactableCache)
            UpdateInteractableState();
    }

    void UpdateInteractableState()
    {
        interactableCache = button.interactable;

        // While disabled currentImage is kept, so enabling again restores the normal or selected
        // sprite.
        image.sprite = interactableCache ? currentImage : disabledImage;

        if (text)
            text.color = (interactableCache ? textCurrentColor : textDisabledColor);
    }

    void EventMainPointerDown(int pointerid, Vector2 screenpos)
    {
        if (!isActiveAndEnabled) return;

        // if no target image - return
        if (!pressedImage)
            return;
        if (!interactableCache) return;

        // Pointer events are global. Only the currently selected UI object shows its pressed look.
        if (Singleton<PointerController>.instance.EventSystem.currentSelectedGameObject == gameObject)
        {
            image.sprite = pressedImage;
            if (text)
                text.color = textPressedColor;
        }
        else
        {
            // A selected button resets its sprite when another object is pressed, undoing any
            // leftover pressed look.
            if (isClicked)
            {
                image.sprite = currentImage;
                if (text)
                    text.color = textCurrentColor;
            }
        }
    }

    void EventMainPointerUp(int pointerid, Vector2 screenpos)
    {
        if (!isActiveAndEnabled) return;

        // if no target image - return
        if (!pressedImage)
            return;
        if (!interactableCache) return;

        // Restores the normal or selected sprite after the pressed one.
        image.sprite = currentImage;

        if (text)
            text.color = textCurrentColor;
    }

    void OnClick()
    {
        if (!selfHandledClick)
            return;

        // Index ix comes from SetGroup. Ungrouped buttons keep -1 and just select themselves.
        if (group)
        {
            // Button is in a group -> select it in its group
            group.SelectButton(ix);
        }
        else
        {
            // Single button, not part of group should ignore previous state overrides
            SelectButton();
        }
    }

    void OnDestroy()
    {
        // The singleton may already be gone during teardown.
        if (Singleton<PointerController>.instance)
        {
            Singleton<PointerController>.instance.eventMainPointerDown -= EventMainPointerDown;
            Singleton<PointerController>.instance.eventMainPointerUp -= EventMainPointerUp;
        }
        button.onClick.RemoveListener(OnClick);
    }
}
