/*
 * Keeps the claim buttons under this object in step with the chests. At Awake it hides every
 * button and attaches each one to the start-up chest in its slot. ShowClaimButtonWithIndex then
 * shows only the matching buttons.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace DranoVia.Framework.MenuUI
{
  public class GUIGameplayVictoryChestClaimButtonsController : MonoBehaviour
  {
    private List<GUIGameplayVictoryChestClaimButton> chestClaimButtons;

    private void Awake()
    {
      // Collected once at Awake, and Unity's default call skips inactive children, so only buttons
      // active at that moment are tracked.
      chestClaimButtons = GetComponentsInChildren<GUIGameplayVictoryChestClaimButton>().ToList();

      for (int i = 0; i < chestClaimButtons.Count; i++)
      {
        chestClaimButtons[i].gameObject.SetActive(false);
      }

      List<UserChestView> startUpChests = PersistentSingleton<UserChestGameplayManager>.instance.CurrentBaseView.Chests;

      for (int i = 0; i < startUpChests.Count; i++)
      {
        SetButtonTargetFollower(startUpChests[i].SlotIndex, startUpChests[i].Skin.transform);
      }
    }

    public void SetButtonTargetFollower(int chestIndex, Transform target)
    {
      // Stops at the first button whose slot matches; if none matches, nothing changes.
      for (int i = 0; i < chestClaimButtons.Count; i++)
      {
        if (chestClaimButtons[i].chestSlotIndex != chestIndex) continue;
        chestClaimButtons[i].SetFollowerTarget(target);
        return;
      }
    }

    public void ShowClaimButtonWithIndex(int index)
    {
      // Every button with the given slot is shown and all others are hidden, so an index with no
      // button hides them all. UpdateNow is called right after activation to position the shown
      // button.
      for (int i = 0; i < chestClaimButtons.Count; i++)
      {
        if (chestClaimButtons[i].chestSlotIndex == index)
        {
          chestClaimButtons[i].gameObject.SetActive(true);
          chestClaimButtons[i].Follow.UpdateNow();
        }
        else
        {
          chestClaimButtons[i].gameObject.SetActive(false);
        }
      }
    }
  }
}
