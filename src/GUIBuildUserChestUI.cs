/*
 * Sends chest UI requests to the label for a slot. The label is found at the same index in texts
 * as the slot holds in the current base view's ChestSlots list, so the two must be in the same
 * order. Each method looks up that index and, when the slot is absent, logs an error and does
 * nothing. The TFUE methods switch label groups on or off directly. The label's own countdown
 * coroutine also sets these groups every second, so its next tick can override them. Reset fills
 * texts from the child labels in hierarchy order.
 */
using Core;
using Foundation;
using JetBrains.Annotations;
using UnityEngine;

public class GUIBuildUserChestUI : MonoBehaviour
{
    public Canvas canvas;

    [SerializeField]
    GUIBuildUserChestDaisUIText[] texts;

    public void TFUEForceUnlockTimerVisibility(UserChestView chestView, bool visibile) {
        this.Log("TFUEForceVisibility: {0}", visibile);
        // IndexOf returns -1 when the chest's slot is not in the current base view.
        int indexOfSlot = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.ChestSlots.IndexOf(chestView.UserChestSlot);
        if (indexOfSlot == -1) {
            this.LogError("ShowChestSlotUI indexOfSlot == -1");
            return;
        }

        // Sets the groups directly, without starting or stopping the label's countdown.
        texts[indexOfSlot].unlockGroup.SetActive(visibile);
        texts[indexOfSlot].nameGroup.SetActive(visibile);
    }

    public void TFUEForceShieldTimerVisibility(UserChestView chestView, bool visibile)
    {
        this.Log("TFUEForceVisibility: {0}", visibile);
        int indexOfSlot = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.ChestSlots.IndexOf(chestView.UserChestSlot);
        if (indexOfSlot == -1)
        {
            this.LogError("ShowChestSlotUI indexOfSlot == -1");
            return;
        }

        texts[indexOfSlot].shieldGroup.SetActive(visibile);
    }

    public void EnableShowName(UserChestView chestView, bool showChestName)
    {
        int indexOfSlot = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.ChestSlots.IndexOf(chestView.UserChestSlot);
        if (indexOfSlot == -1)
        {
            this.LogError("ShowChestSlotUI indexOfSlot == -1");
            return;
        }

        texts[indexOfSlot].ShowName(showChestName);
    }

    public void ShowChestViewUI(UserChestView chestView) {

        int indexOfSlot = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.ChestSlots.IndexOf(chestView.UserChestSlot);
        if (indexOfSlot == -1) {
            this.LogError("ShowChestSlotUI indexOfSlot == -1");
            return;
        }

        texts[indexOfSlot].ShowChestViewText(canvas, chestView);
    }

    /// <summary>
    /// userChestView may be null; it is passed on, and the label then picks the free-slot or PvP
    /// text.
    /// </summary>
    public void ShowChestSlotUI(UserChestSlot userChestSlot, [CanBeNull] UserChestView userChestView) {
        int indexOfSlot = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.ChestSlots.IndexOf(userChestSlot);
        if (indexOfSlot == -1) {
            this.LogError("ShowChestSlotUI indexOfSlot == -1");
            return;
        }

        texts[indexOfSlot].ShowChestSlotText(userChestSlot, canvas, userChestView);
    }
    
    private void Reset() {
        // Unity calls Reset in the editor; child order here must match ChestSlots order.
        this.texts = GetComponentsInChildren<GUIBuildUserChestDaisUIText>();
    }
}
