/*
 * Drives the overhead labels for the three chest slots: chest name, unlock and shield timers, and
 * a hint text for empty or hidden slots. Start subscribes to UserChestGameplayManager events. Each
 * added chest view gets its own UpdateInfo coroutine, tracked per view in updateRoutines.
 * ShowTextOnSlot runs a timed hint coroutine tracked per slot in updateTextNoChestRoutines. Adding
 * or removing a chest stops both kinds of coroutine for that view and slot. Label groups are
 * picked by slot index, so simpleGroups is expected to hold one group per slot in slot order.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System;
using Foundation;

public class GUIChestSlotManager : MonoBehaviour
{
    public Canvas canvas;
    /// <summary>
    /// Indexed by chest slot index; OnChestViewRemoved logs an error when this holds fewer than
    /// three groups.
    /// </summary>
    public GUIBuildChestSlotSimpleGroup[] simpleGroups;

    Coroutine switchVisibilityCoroutine;

    public float textNoChestDisplayTime = 4f;
    /// <summary>
    /// Holds at most one running UpdateInfo coroutine per chest view; a newer one replaces the
    /// stored entry.
    /// </summary>
    Dictionary<UserChestView, Coroutine> updateRoutines = new Dictionary<UserChestView, Coroutine>();
    /// <summary>
    /// Keyed by slot rather than chest, so a chest arriving on a slot can cancel the hint shown for
    /// it.
    /// </summary>
    Dictionary<UserChestSlot, Coroutine> updateTextNoChestRoutines = new Dictionary<UserChestSlot, Coroutine>();

    /// <summary>
    /// Shared by both coroutines. Every use clears it and calls ToString before any yield, so they
    /// never see each other's partial text.
    /// </summary>
    StringBuilder sb = new StringBuilder();

    static string freeSlotTextPrefix = "NEXT FREE CHEST IN\n";
    static string lessThanOneMinute = "NEXT FREE CHEST IN LESS THAN ONE MINUTE";
    static string pvpChestSlotText = "ATTACK OTHER PLAYERS TO GAIN CHEST";
    static string hiddenFreeSlotText = "COME BACK LATER";

    /// <summary>
    /// Label heights above the slot: enemy bases use a lower offset, and our base raises the label
    /// while a worker is unlocking the chest.
    /// </summary>
    static Vector3 enemyBaseOffset = Vector3.up * 2.2f;
    static Vector3 ourBaseNoWorkerOffset = Vector3.up * 3;
    static Vector3 ourBaseWithWorkerOffset = Vector3.up * 4;

    /// <summary>
    /// Editor Reset callback: fills the groups from children only when none were assigned.
    /// </summary>
    private void Reset()
    {
        if(simpleGroups == null || simpleGroups.Length == 0)
        {
            simpleGroups = GetComponentsInChildren<GUIBuildChestSlotSimpleGroup>();
        }
    }
    /// <summary>
    /// Also re-run by OnUserChestGameplayManagerCreated so the handlers attach to a newly created
    /// manager.
    /// </summary>
    void Start()
    {
        PersistentSingleton<UserChestGameplayManager>.instance.onUserChestBaseViewInited += OnUserChestBaseViewInited;
        PersistentSingleton<UserChestGameplayManager>.instance.onAddedChestView += OnChestViewAdded;
        PersistentSingleton<UserChestGameplayManager>.instance.onRemoveChestView += OnChestViewRemoved;
    }

    void OnGUICommonPrepareForRestart()
    {
        // After a restart the old manager is replaced; this callback re-subscribes once a valid
        // new instance exists.
        PersistentSingleton<UserChestGameplayManager>.OnValidInstanceCreatedCallback = OnUserChestGameplayManagerCreated;
    }

    void OnUserChestGameplayManagerCreated(PersistentSingleton<UserChestGameplayManager> userChestGameplayManager)
    {
        Start();
    }

    /// <summary>
    /// Puts every group back to a hidden state, with text alpha 0 and timer alpha 1. It then
    /// replays OnChestViewAdded for each chest, unless the base view is a dummy or has no chest
    /// list.
    /// </summary>
    void OnUserChestBaseViewInited(UserChestBaseView userChestBaseView)
    {
        foreach (var simpleGroup in simpleGroups)
        {
            simpleGroup.SetTextsAlpha(0); 
            simpleGroup.SetTimersAlpha(1);           

            simpleGroup.TextVisible = false;
            simpleGroup.ShieldTimeVisible = false;
            simpleGroup.UnlockTimeVisible = false;
            simpleGroup.ChestNameVisible = false;
            simpleGroup.ChestName = string.Empty;
        }
 
        if (userChestBaseView.Chests != null && !userChestBaseView.IsDummy)
        {
            foreach(var chest in userChestBaseView.Chests)
            {
                OnChestViewAdded(chest);
            }
        }
    }

    protected void OnDestroy()
    {
        // The handlers are removed only while a manager instance still exists.
        if (PersistentSingleton<UserChestGameplayManager>.instance)
        {
            PersistentSingleton<UserChestGameplayManager>.instance.onUserChestBaseViewInited -= OnUserChestBaseViewInited;
            PersistentSingleton<UserChestGameplayManager>.instance.onAddedChestView -= OnChestViewAdded;
            PersistentSingleton<UserChestGameplayManager>.instance.onRemoveChestView -= OnChestViewRemoved;
        }
    }

    /// <summary>
    /// Cancels the earlier UpdateInfo for the same view and any hint on its slot before starting a
    /// fresh UpdateInfo.
    /// </summary>
    void OnChestViewAdded(UserChestView chestView)
    {
        if (chestView == null)
        {
            this.LogError("ChestView shouldnt be null");
            return;
        }

        Coroutine coroutine = null;

        if (updateRoutines.TryGetValue(chestView, out coroutine))
        {
            StopCoroutine(coroutine);
        }

        //remove right away the previous corotuine that could have been trying to display the text that we have to hide because there's a new chest now
        Coroutine coroutine2 = null;
        if(updateTextNoChestRoutines.TryGetValue(chestView.UserChestSlot, out coroutine2))
        {
            StopCoroutine(coroutine2);
        }

        updateRoutines[chestView] = StartCoroutine(UpdateInfo(chestView));
    }

    public void HideTexts()
    {
      // Fades the texts of all slot groups, whichever coroutines are running.
      foreach (var simpleGroup in simpleGroups)
        {
            simpleGroup.TextsFadeOut();
        }
    }
    /// <summary>
    /// Finds the chest on the slot and the slot's position in ChestSlots, which selects the label
    /// group. A hint is only shown when the slot has no chest or its chest is hidden. Otherwise an
    /// error is logged.
    /// </summary>
    public void ShowTextOnSlot(UserChestSlot chestSlot)
    {

        var chestView = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.Chests.Find(x => x.UserChestSlot == chestSlot);
        var index = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.ChestSlots.IndexOf(chestSlot);

        if (chestView == null || chestView.IsHidden)
        {
            var simpleGroup = simpleGroups[index];

            Coroutine textNoChestCoroutine = null;
            if(updateTextNoChestRoutines.TryGetValue(chestSlot, out textNoChestCoroutine))
            {
                StopCoroutine(textNoChestCoroutine);
            }

            // chestHidden is true only when a chest exists and is hidden; an empty slot passes
            // false.
            updateTextNoChestRoutines[chestSlot] = StartCoroutine(UpdateTextNoChest(simpleGroup, chestSlot, chestView == null ? false : chestView.IsHidden));
        }
        else
        {
            this.LogError("Trying to display text on dais which is already occupied by a chest");
        }
    }

    /// <summary>
    /// Shows the hint above the slot for textNoChestDisplayTime seconds, then fades it out. A
    /// hidden chest shows the come-back text. A free-chest slot shows the countdown. Any other slot
    /// shows the PvP text.
    /// </summary>
    IEnumerator UpdateTextNoChest(GUIBuildChestSlotSimpleGroup simpleGroup, UserChestSlot chestSlot, bool chestHidden)
    {
        simpleGroup.followComponent.SetTarget(chestSlot.transform, Vector3.up * 2.5f, canvas);

        simpleGroup.TextVisible = true;
        simpleGroup.ChestNameVisible = false;
        simpleGroup.ShieldTimeVisible = false;
        simpleGroup.UnlockTimeVisible = false;

        simpleGroup.SetTextsAlpha(1f);

        if (chestHidden)
        {
            simpleGroup.Text = hiddenFreeSlotText;
            yield return new WaitForSeconds(textNoChestDisplayTime);
        }
        else if (chestSlot.freeChestSlot)
        {
            var startTime = Time.time;
            // Refreshes the countdown once per second while more than 60 seconds remain. At 60 or
            // less it shows the under-a-minute text and waits out the rest of the window. With
            // startTime 10 and a display time of 4, reaching that branch at time 12 waits 10 + 4 −
            // 12 = 2 seconds.
            while (startTime + textNoChestDisplayTime > Time.time)
            {
                if (Singleton<GUIBuild>.instance.MainMenu.TimeLeftToNextChest > 60)
                {
                    simpleGroup.Text = sb.Clear().Append(freeSlotTextPrefix).Append(TimeFormatter.GetPrettyTimeFormat(Singleton<GUIBuild>.instance.MainMenu.TimeLeftToNextChest)).ToString();
                }
                else
                {
                    simpleGroup.Text = sb.Clear().Append(lessThanOneMinute).ToString();
                    yield return new WaitForSeconds(startTime + textNoChestDisplayTime - Time.time);
                    break;
                }

                yield return new WaitForSeconds(1);
            }
        }
        else
        {
            simpleGroup.Text = pvpChestSlotText;
            yield return new WaitForSeconds(textNoChestDisplayTime);
        }

        simpleGroup.TextsFadeOut();
    }

    /// <summary>
    /// Stops and forgets the chest's UpdateInfo, stops any hint on its slot, then hides every
    /// element of that slot's group. The index and group-count checks only log; indexing still
    /// follows.
    /// </summary>
    void OnChestViewRemoved(UserChestView chestView)
    {
        if(chestView == null)
        {
            this.LogError("ChestView shouldnt be null");
            return;
        }

        Coroutine coroutine = null;
        if (updateRoutines.TryGetValue(chestView, out coroutine))
        {
            StopCoroutine(coroutine);

            updateRoutines.Remove(chestView);
        }

        Coroutine coroutine2 = null;
        if (updateTextNoChestRoutines.TryGetValue(chestView.UserChestSlot, out coroutine2))
        {
            StopCoroutine(coroutine2);
        }

        if (chestView.SlotIndex < 0 || chestView.SlotIndex > 2)
        {
            this.LogError("Invalid chestView index: {0}", chestView.SlotIndex);
        }

        if (simpleGroups.Length < 3)
        {
            this.LogError("Invalid simpleGroups.Length: {0}", simpleGroups.Length);
        }
        
        var simpleGroup = simpleGroups[chestView.SlotIndex];
        simpleGroup.ChestNameVisible = false;
        simpleGroup.TextVisible = false;
        simpleGroup.UnlockTimeVisible = false;
        simpleGroup.ShieldTimeVisible = false;
    }

    /// <summary>
    /// Waits a frame at a time until the chest's Skin is assigned, then anchors the group to the
    /// slot. enemyBase is read once, so the base type is fixed for the life of this coroutine.
    /// </summary>
    IEnumerator UpdateInfo(UserChestView currentChestView)
    {
        while (currentChestView.Skin == null)
        {
            yield return null;
        }

        bool enemyBase = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.IsEnemyBase;
        GUIBuildChestSlotSimpleGroup simpleGroup = simpleGroups[currentChestView.SlotIndex];
        var offset = enemyBase ? enemyBaseOffset : currentChestView.IsBeingUnlocked ? ourBaseWithWorkerOffset : ourBaseNoWorkerOffset;
        simpleGroup.followComponent.SetTarget(currentChestView.UserChestSlot.transform, offset, canvas);

        var codeName = currentChestView.UserChest.chestCodeName;

        Material fontMaterial = GUIManager.GetRarityMaterial((Core.Enums.Rarity)currentChestView.UserChest.chestRarity);
        // Looks up the localized name by key, for example code name "wood" gives
        // "SHOP_ITEM_SHOPCHESTWOOD". The fallback is "Unknown: " plus the code name.
        string chestName = LocalizationService.Instance.Get("SHOP_ITEM_SHOPCHEST" + codeName.ToUpper(), "Unknown: " + codeName);

        simpleGroup.SetNameFontMaterial(fontMaterial);

        simpleGroup.ChestNameVisible = true;
        simpleGroup.ChestName = chestName;
        simpleGroup.TextVisible = false;

        var w = new WaitForSeconds(1.0f);

        // The first visibility is applied directly through alpha, without fading. Later fades run
        // only when the close-view or hidden state flips.
        var lastChestNameVisible = CameraController.instance.CloseBaseView && !currentChestView.IsHidden;
        simpleGroup.SetTextsAlpha(lastChestNameVisible ? 1f : 0);
        // Polls once per second until the view or its gameObject compares equal to null.
        while (currentChestView != null && currentChestView.gameObject != null)
        {
            bool chestNameVisible = CameraController.instance.CloseBaseView && !currentChestView.IsHidden;

            if(lastChestNameVisible != chestNameVisible)
            {
                if (chestNameVisible)
                {
                    simpleGroup.TextsFadeIn();
                }
                else
                {
                    simpleGroup.TextsFadeOut();
                }
                lastChestNameVisible = chestNameVisible;
            }

            if (!enemyBase)
            {
                // On our own base the offset follows the unlocking state every tick, so the label
                // moves when a worker starts or stops.
                simpleGroup.followComponent.SetOffset(currentChestView.IsBeingUnlocked ? ourBaseWithWorkerOffset : ourBaseNoWorkerOffset);

                // Each timer is shown only while time remains; otherwise its text is "0".
                bool unlockTimeVisible = !currentChestView.IsHidden && currentChestView.UnlockTimeLeft > 0;
                string unlockTime = currentChestView.UnlockTimeLeft > 0 ? sb.Clear().Append(TimeFormatter.GetPrettyTimeFormat(currentChestView.UnlockTimeLeft)).ToString() : "0";

                // Refreshed before IsShieldVisuallyVisible and ShieldTimeLeft are read, so this
                // tick uses current shield values.
                currentChestView.RefreshShieldStatus();
                bool shieldTimeVisible = currentChestView.IsShieldVisuallyVisible && currentChestView.ShieldTimeLeft > 0;
                string shieldTime = currentChestView.ShieldTimeLeft > 0 ? sb.Clear().Append(TimeFormatter.GetPrettyTimeFormat(currentChestView.ShieldTimeLeft)).ToString() : "0";

                simpleGroup.UnlockTimeVisible = unlockTimeVisible;
                simpleGroup.ShieldTimeVisible = shieldTimeVisible;
                simpleGroup.UnlockTime = unlockTime;
                simpleGroup.ShieldTime = shieldTime;
            }
            else
            {
                // Enemy bases never show unlock or shield timers.
                simpleGroup.UnlockTimeVisible = false;
                simpleGroup.ShieldTimeVisible = false;
            }

            yield return w;
        }
    }
}
