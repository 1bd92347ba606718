/*
 * Drives one floating label over a base chest slot. The label shows either a single simple text
 * for an empty slot, or grouped name, shield-timer and unlock-timer texts for a chest that sits in
 * the slot. Countdowns run in one of two coroutines. Every show or hide first stops both, so only
 * one coroutine writes the texts at a time. The Animator's Show and Hide states are replayed from
 * their start. The autoHide flag decides whether the label stays up, as for a chest view, or is
 * marked to hide by itself. Awake caches the components and state hashes, so it must run before
 * any Show call.
 */
using UnityEngine;
using System;
using Foundation;
using Core;
using TMPro;
using System.Text;
using System.Collections;

public class GUIBuildUserChestDaisUIText : MonoBehaviour
{
    private static string freeSlotTextPrefix = "NEXT FREE CHEST IN\n";
    private static string unlockTimeLeftTextPrefix = "CHEST UNLOCKED IN\n";
    private static string lessThanOneMinute = "NEXT FREE CHEST IN LESS THAN ONE MINUTE";
    private static string pvpChestSlotText = "ATTACK OTHER PLAYERS TO GAIN CHEST";
    private static string hiddenFreeSlotText = "COME BACK LATER";

    //  Public

    [HideInInspector]
    public FollowTransformOnCanvas followComponent;

    public GameObject shieldAndTimerGroup;
    public GameObject shieldGroup;
    [SerializeField]
    TextMeshProUGUI shieldTimeText;

    public GameObject unlockGroup;
    [SerializeField]
    TextMeshProUGUI unlockTimeText;

    public GameObject nameGroup;
    [SerializeField]
    TextMeshProUGUI chetNameText;

    [SerializeField]
    TextMeshProUGUI simpleText;

    //  Variables

    Animator animator;
    int showHashName;
    int hideHashName;

    /// <summary>
    /// Shared across every label update so that each refresh reuses one builder.
    /// </summary>
    StringBuilder sb = new StringBuilder();

    Coroutine displayFreeChestTimeLeftCor;
    Coroutine displayUnlockAndShieldTimeLeftCor;

    private bool useSimpleText = false;
    private bool useShieldAndTimerGroup = false;
    
    // Methods

    // Properties should not be heavy
    bool UseSimpleText {
        get { return useSimpleText; }
        set {
            useSimpleText = value;
            simpleText.gameObject.SetActive(value);
        }
    }

    bool UseShieldAndTimerGroup
    {
        get { return useShieldAndTimerGroup; }
        set
        {
            useShieldAndTimerGroup = value;
            shieldAndTimerGroup.SetActive(value);
            shieldGroup.SetActive(value);
            // The name group is turned on whatever the value, so turning the group off still
            // leaves it active.
            nameGroup.SetActive(true);
            unlockGroup.SetActive(value);
        }
    }

    public void HideText() {
        if (displayFreeChestTimeLeftCor != null) {
            StopCoroutine(displayFreeChestTimeLeftCor);
            displayFreeChestTimeLeftCor = null;
        }
        if (displayUnlockAndShieldTimeLeftCor != null) {
            StopCoroutine(displayUnlockAndShieldTimeLeftCor);
            displayUnlockAndShieldTimeLeftCor = null;
        }
        // Stops both countdowns before playing Hide so that no coroutine rewrites text after
        // hiding starts.
        animator.SetBool("autoHide", true);
        animator.Play(hideHashName, -1, 0f);
    }

    public void ShowName(bool enabled)
    {
        chetNameText.gameObject.SetActive(enabled);
    }

    void OnEnable() {
        UseSimpleText = false;
        UseShieldAndTimerGroup = false;
    }

    public void ShowChestViewText(Canvas canvas, UserChestView userChestView) {
        // Stops any running countdown first; even a null view clears them before returning.
        if (displayFreeChestTimeLeftCor != null) {
            StopCoroutine(displayFreeChestTimeLeftCor);
            displayFreeChestTimeLeftCor = null;
        }
        if (displayUnlockAndShieldTimeLeftCor != null) {
            StopCoroutine(displayUnlockAndShieldTimeLeftCor);
            displayUnlockAndShieldTimeLeftCor = null;
        }

        if (userChestView == null) {
            this.LogError("UserChestView is null");
            return;
        }

        // Anchors the label 1.5 units below the chest's click pointer.
        followComponent.SetTarget(userChestView.Skin.transform, (userChestView.Skin.clickMePointer.transform.localPosition - Vector3.up * 1.5f), canvas);
        UseSimpleText = false;
        UseShieldAndTimerGroup = true;
        // autoHide false keeps the label up until the countdown coroutine ends and plays Hide
        // itself.
        animator.SetBool("autoHide", false);
        animator.Play(showHashName, -1, 0f);

        // The chest name is shown only in the close base view.
        ShowName(DestroyableSingleton<CameraController>.instance.CloseBaseView);

        displayUnlockAndShieldTimeLeftCor = StartCoroutine(this.ChestUnlockAndShieldTimeText(userChestView));
    }

    public void ShowChestSlotText(UserChestSlot userChestSlot, Canvas canvas , UserChestView userChestView) {
        if (displayFreeChestTimeLeftCor != null) {
            StopCoroutine(displayFreeChestTimeLeftCor);
            displayFreeChestTimeLeftCor = null;
        }
        if (displayUnlockAndShieldTimeLeftCor != null) {
            StopCoroutine(displayUnlockAndShieldTimeLeftCor);
            displayUnlockAndShieldTimeLeftCor = null;
        }

        UseSimpleText = true;
        UseShieldAndTimerGroup = false;
        animator.SetBool("autoHide", true);
        animator.Play(showHashName, -1, 0f);

        // A hidden chest takes priority over the free-slot countdown; a slot that is neither free
        // nor hidden gets the PvP hint.
        if (userChestView != null && userChestView.IsHidden) {
            simpleText.text = hiddenFreeSlotText;
        } else if (userChestSlot.freeChestSlot) {
            displayFreeChestTimeLeftCor = StartCoroutine(this.NextFreeChestTImer());
        } else {
            simpleText.text = pvpChestSlotText;
        }

        // Anchors the label 2 units above the slot.
        followComponent.SetTarget(userChestSlot.transform, (Vector3.up * 2), canvas);
    }

    void Awake() {
        followComponent = GetComponent<FollowTransformOnCanvas>();
        animator = GetComponent<Animator>();

        showHashName = Animator.StringToHash("Show");
        hideHashName = Animator.StringToHash("Hide");
    }
    
    IEnumerator NextFreeChestTImer() {

        WaitForSeconds w = new WaitForSeconds(0.2f);
        // Refreshes every 0.2 seconds while the text is enabled. At 125 seconds left it shows the
        // prefix plus the formatted time. Below 60 it writes the one-minute message once and
        // stops.
        while (simpleText.enabled) {
            if (Singleton<GUIBuild>.instance.MainMenu.TimeLeftToNextChest >= 60) {
                simpleText.text = sb.Clear().Append(freeSlotTextPrefix).Append(TimeFormatter.GetPrettyTimeFormat(Singleton<GUIBuild>.instance.MainMenu.TimeLeftToNextChest)).ToString();
            } else {
                simpleText.text = sb.Clear().Append(lessThanOneMinute).ToString(); ;
                break;
            }
            yield return w;

        }

        // Cleared so that later stop calls skip a coroutine that has already finished.
        displayFreeChestTimeLeftCor = null;
    }

    void OnHideDone() {
        UseSimpleText = false;
        UseShieldAndTimerGroup = false;
    }

    IEnumerator ChestUnlockAndShieldTimeText(UserChestView userChestView) {

        string chestCodeName = userChestView.UserChest.chestCodeName;
        // Looks up the localized name by the upper-cased code name, falling back to "Unknown: "
        // plus the code. The code "gold" gives the key "SHOP_ITEM_SHOPCHESTGOLD".
        string chestNameToDisplay = LocalizationService.Instance.Get("SHOP_ITEM_SHOPCHEST" + chestCodeName.ToUpper(), "Unknown: " + chestCodeName);
        chetNameText.text = chestNameToDisplay;

        WaitForSeconds w = new WaitForSeconds(1f);
        // Ticks once per second while the view exists and the chest is still unlocking or
        // shielded; otherwise it leaves the loop and hides.
        while (userChestView != null && userChestView.gameObject != null) {
            if (!userChestView.IsBeingUnlocked && !userChestView.IsBeingProtected) {
                break;
            }
            // is this overkill? BUT WE NEED ACCURATE VALUES, THE TICK CAN BE STUCK FOR AWHILE, WHICH MEANS THE CHEST OPEN AND CHEST SHIELD STUFF WONT HAPPEN LOGICALLY
            userChestView.RefreshShieldStatus();

            // The shield group shows only when the shield is both visible and active. The unlock
            // group is hidden for hidden chests.
            shieldGroup.SetActive(userChestView.IsShieldVisuallyVisible && userChestView.IsBeingProtected);
            if (userChestView.IsBeingProtected) {
                shieldTimeText.text = sb.Clear().Append(TimeFormatter.GetPrettyTimeFormat(userChestView.ShieldTimeLeft)).ToString();
            }

            unlockGroup.SetActive(!userChestView.IsHidden && userChestView.IsBeingUnlocked);
            // At zero time left, the last unlock text written stays in place.
            if (userChestView.UnlockTimeLeft > 0 && userChestView.IsBeingUnlocked) {
                unlockTimeText.text = sb.Clear().Append(TimeFormatter.GetPrettyTimeFormat(userChestView.UnlockTimeLeft)).ToString();
            }

            yield return w;
        }

        // The coroutine ends by itself here, so it clears its own handle and plays Hide.
        displayUnlockAndShieldTimeLeftCor = null;

        animator.SetBool("autoHide", true);
        animator.Play(hideHashName, -1, 0f);
    }
}
