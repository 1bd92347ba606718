using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

/// <summary>
/// Radio-style button driven by Animator states and optional text colours. Interactable changes are
/// picked up by polling in Update, so states set from outside still show within one frame.
/// </summary>
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Button))]
public class ButtonStatesAnimated : MonoBehaviour
{
    /// <summary>
    /// When false, clicks never change the selected look and callers drive SelectButton themselves.
    /// </summary>
    public bool selfHandledClick = true;

    // Animation names
    public string idleAnimName = "Idle";
    public string pressedAnimName = "Pressed";
    public string selectedAnimName = "Selected";
    public string disabledAnimName = "Disabled";

    // For text
    public TextMeshProUGUI text;  // if not null, change color of this text
    public Color textIdleColor = new Color(1f, 1f, 1f, 1f);
    public Color textPressedColor = new Color(1f, 1f, 1f, 1f);
    public Color textSelectedColor = new Color(1f, 1f, 1f, 1f);
    public Color textDisabledColor = new Color(0.6627f, 0.6627f, 0.6627f, 1f);

    // Private
    private Button button;
    private Animator animator;
    /// <summary>
    /// Animation to show while interactable. A disabled button plays disabledAnimName in its place
    /// without overwriting this value.
    /// </summary>
    private string currentAnimName;
    private Color textCurrentColor;
    private bool isClicked;
    private ButtonStatesGroup group;
    private bool interactableCache;
    private bool? interactableStateSetBeforeInit;
    private int ix = -1;
    private bool isDisabled;

    // Public functions
    public void SetInteractable(bool newInteractable)
    {
        // Only the remembered look changes here. It is applied right away only if the button
        // exists and its interactable flag actually flips.
        currentAnimName = newInteractable ? idleAnimName : disabledAnimName;

        if (text)
            textCurrentColor = (newInteractable ? textIdleColor : textDisabledColor);

        // Before Awake the Button is not fetched yet, so the value is stored and applied in Start.
        if (!button)
        {
            // If button was not initialized: don't initialize it right now (because of further code: if(Button.interactable != interactableCache){ UpdateInteractableState(); } )
            // Instead: let's wait until Start() and Initialize it there.
            interactableStateSetBeforeInit = newInteractable;
            return;
        }

        button.interactable = newInteractable;
        // Compares against the cache so a call that changes nothing does not restart the
        // animation.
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
        currentAnimName = selectedAnimName;
        animator.Play(currentAnimName);
        if (text) {
            text.color = textSelectedColor;
            textCurrentColor = text.color;
        }
    }

    /* NOTE! Called by ButtonStatesGroup only! Not for general usage. Use SetGroup to set this */
    public void DeselectButton()
    {
        // when deselected, set back the regular animation
        currentAnimName = idleAnimName;
        animator.Play(button.interactable ? currentAnimName : disabledAnimName);
        if (text) {
            textCurrentColor = textIdleColor;
            text.color = button.interactable ? textCurrentColor : textDisabledColor;
        }
    }

    // Unity functions
    void Awake()
    {
        // initialize anim states
        animator = GetComponent<Animator>();
        button = GetComponent<Button>();

        // Default only. Start plays it once UpdateInteractableState runs.
        currentAnimName = idleAnimName;

        // initialize text
        if (text)
            textCurrentColor = textIdleColor = text.color;

        // subscribe
        Singleton<PointerController>.instance.eventMainPointerDown += EventMainPointerDown;
        // Awake assumes the PointerController singleton already exists. Null here would throw
        // before OnClick is registered.
        Singleton<PointerController>.instance.eventMainPointerUp += EventMainPointerUp;
        button.onClick.AddListener(OnClick);

    }

    void Start()
    {
        if (interactableStateSetBeforeInit != null)
            button.interactable = (bool)interactableStateSetBeforeInit;

        // Always runs once so the cache matches the real flag and the first look is drawn even
        // when nothing changed.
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

        // While disabled the remembered look is kept, so enabling again restores idle or selected.
        animator.Play(interactableCache ? currentAnimName : disabledAnimName);

        if (text)
            text.color = (interactableCache ? textCurrentColor : textDisabledColor);
    }

    void EventMainPointerDown(int pointerid, Vector2 screenpos)
    {
        if (!isActiveAndEnabled) return;
        // The cache is checked rather than button.interactable, so input in the same frame as an
        // outside change still uses the previous state.
        if (!interactableCache) return;

        // Pointer events are global. Only the currently selected UI object shows its pressed look.
        if (Singleton<PointerController>.instance.EventSystem.currentSelectedGameObject == gameObject)
        {
            animator.Play(pressedAnimName);
            if (text)
                text.color = textPressedColor;
        }
        else
        {
            // isClicked is never set in this class, so this branch does nothing at present.
            if (isClicked)
                if (text)
                    text.color = textCurrentColor;
        }
    }

    void EventMainPointerUp(int pointerid, Vector2 screenpos)
    {
        if (!isActiveAndEnabled) return;
        if (!interactableCache) return;

        // isDisabled is only ever false here, so pointer-up always returns to the remembered
        // animation (idle or selected).
        if (!isDisabled)
            animator.Play(currentAnimName);

        isDisabled = false;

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
        } else
        {
            // Single button, not part of group should ignore previous state overrides
            SelectButton();
        }
    }

    void OnDestroy()
    {
        // The singleton may already be gone during scene teardown, so unsubscribing is skipped.
        if (Singleton<PointerController>.instance)
        {
            Singleton<PointerController>.instance.eventMainPointerDown -= EventMainPointerDown;
            Singleton<PointerController>.instance.eventMainPointerUp -= EventMainPointerUp;
        }
        button.onClick.RemoveListener(OnClick);
    }
}
