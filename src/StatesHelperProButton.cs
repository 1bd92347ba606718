using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using UIPro;
using UnityEngine.EventSystems;

/* Classic Unity button, but without transitions and with ability to select and deselect it programmatically. 
 If you need more - feel free to modify it (again, we don't recommend using code for animation) */
[RequireComponent(typeof(ProImage))]
[RequireComponent(typeof(ProButton))]
public class StatesHelperProButton : MonoBehaviour
{
    /// <summary>
    /// When false, clicks never change the selected look and callers drive SelectButton themselves.
    /// </summary>
    public bool selfHandledClick = true;

    // patterns (start animations on click)
    public Sprite pressedImage;
    public Sprite selectedImage;
    public Sprite disabledImage;

    // for text
    public TextMeshProUGUI text;  // if not null, change color of this text
    public Color textPressedColor = new Color(1f, 1f, 1f, 1f);
    public Color textSelectedColor = new Color(1f, 1f, 1f, 1f);
    public Color textDisabledColor = new Color(0.6627f, 0.6627f, 0.6627f, 1f);

    // private
    private ProButton button;
    private ProImage image;
    private Color textNormalColor = new Color(1f, 1f, 1f, 1f);
    private Sprite normalImage;
    private Sprite currentImage;
    private Color textCurrentColor;
    private bool isClicked;
    private StatesGroupProButton group;
    private bool interactableCache;
    private bool? interactableStateSetBeforeInit;
    private int ix = -1;
    /// <summary>
    /// Clicks come from this component, not from the button. It is not required by attribute, so a
    /// missing one makes Awake throw.
    /// </summary>
    InteractableElement ie;


    // public
    public void SetInteractable(bool newInteractable)
    {
        // Only the remembered sprite changes here. It is applied right away only if the
        // interactable flag actually flips.
        currentImage = newInteractable ? normalImage : disabledImage;

        if (text)
            textCurrentColor = (newInteractable ? textNormalColor : textDisabledColor);

        // Before Awake the button is not fetched yet, so the value waits for Start.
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

    public void SetGroup(StatesGroupProButton newGroup, int newIx)
    {
        group = newGroup;
        ix = newIx;
    }

    // NOTE! will be called by StatesGroupProButton only! Not for general usage. Use SetGroup to set this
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

    // NOTE! will be called by StatesGroupProButton only! Not for general usage. Use SetGroup to set this
    public void DeselectButton()
    {
        // when deselected, set back the regular animation
        image.sprite = button.interactable ? normalImage : disabledImage;
        currentImage = image.sprite;
        if (text) {
            text.color = button.interactable ? textNormalColor : textDisabledColor;
            textCurrentColor = text.color;
        }
        isClicked = false;
    }

    // unity
    void Awake()
    {
        image = GetComponent<ProImage>();
        button = GetComponent<ProButton>();
        ie = GetComponent<InteractableElement>();

        // save image
        currentImage = normalImage = image.sprite;
        // save text color
        if (text)
            textCurrentColor = textNormalColor = text.color;

        // subscribe
        Singleton<PointerController>.instance.eventMainPointerDown += EventMainPointerDown;
        Singleton<PointerController>.instance.eventMainPointerUp += EventMainPointerUp;
        // Clicks are taken from the InteractableElement event. The main-pointer flag is ignored in
        // OnClick.
        ie.eventPointerClick += OnClick;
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
        // updating after a time because interactble state is not immediately set after Awake() and Start(), the time when it is set OR when a properties is changed - can't catch
        // also interactbleCache is made for faster Update() execution
        if (button.interactable != interactableCache)
            UpdateInteractableState();
    }

    void UpdateInteractableState()
    {
        interactableCache = button.interactable;

        // While disabled currentImage is kept, so enabling again restores the previous look.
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

        if (Singleton<PointerController>.instance.EventSystem.currentSelectedGameObject == gameObject)
        {
            image.sprite = pressedImage;
            if (text)
                text.color = textPressedColor;
        }
        else
        {
            // A selected button resets its sprite when another object is pressed.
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
        if (!selectedImage)
            return;
        if (!interactableCache) return;

        image.sprite = currentImage;

        if (text)
            text.color = textCurrentColor;
    }

    void OnClick(PointerEventData eventData, bool isMainPointer)
    {
        if (!selfHandledClick)
            return;

        // Index ix comes from SetGroup. Ungrouped buttons keep -1.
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

    void OnDestroy() {
        // The singleton may already be gone during teardown.
        if( Singleton<PointerController>.instance )
        {
            Singleton<PointerController>.instance.eventMainPointerDown -= EventMainPointerDown;
            Singleton<PointerController>.instance.eventMainPointerUp -= EventMainPointerUp;
        }
    	ie.eventPointerClick -= OnClick;
	}
}
