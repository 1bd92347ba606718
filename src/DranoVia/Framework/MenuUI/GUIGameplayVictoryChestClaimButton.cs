/*
 * Provides a claim button that sits on the canvas under one chest slot, 0 to 2, and claims that
 * slot's chest when clicked.
 */
using UnityEngine;

namespace DranoVia.Framework.MenuUI
{
  [RequireComponent(typeof(FollowTransformOnCanvas))]
  public class GUIGameplayVictoryChestClaimButton : MonoBehaviour
  {
    [Range(0, 2)]
    public int chestSlotIndex;

    private FollowTransformOnCanvas follow;

    public FollowTransformOnCanvas Follow
    {
      // Fetches the required FollowTransformOnCanvas on first use and caches it.
      get { return (follow == null) ? follow = GetComponent<FollowTransformOnCanvas>() : follow; }
    }

    public void SetFollowerTarget(Transform target)
    {
      // Places the button 1.25 units below the target, on the follower's own canvas.
      Follow.SetTarget(target, new Vector3(0, -1.25f, 0), Follow.canvas);
    }

    public void OnButtonClicked()
    {
      PersistentSingleton<UserChestGameplayManager>.instance.ClaimSelectedChest(chestSlotIndex);
    }
  }
}
