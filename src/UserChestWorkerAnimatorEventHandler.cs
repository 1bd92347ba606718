/*
 * Holds up to four callbacks and relays the worker animator's parameterless animation events to
 * them. The private methods are reached by name from animation events on this GameObject, and each
 * does nothing when its callback is unset.
 */
using System;
using UnityEngine;

public class UserChestWorkerAnimatorEventHandler : MonoBehaviour
{
    private Action onChestShouldBeOpened;

    private Action onGoblinShouldDisappear;

    private Action onGoblinJumpOnJemmyBar;

    private Action onGoblinFall;

    /// <summary>
    /// Replaces all four callbacks; any omitted argument clears that slot to null.
    /// </summary>
    public void SetCallbacks(Action onChestShouldBeOpened = null, Action onGoblinShouldDisappear = null, Action onGoblinJumpOnJemmyBar = null, Action onGoblinFall = null)
    {
        this.onChestShouldBeOpened = onChestShouldBeOpened;
        this.onGoblinShouldDisappear = onGoblinShouldDisappear;
        this.onGoblinJumpOnJemmyBar = onGoblinJumpOnJemmyBar;
        this.onGoblinFall = onGoblinFall;
    }

    private void OnChestShouldBeOpened()
    {
        if (onChestShouldBeOpened != null)
        {
            onChestShouldBeOpened();
        }
    }

    private void OnGoblinShouldDisappear()
    {
        if (onGoblinShouldDisappear != null)
        {
            onGoblinShouldDisappear();
        }
    }

    private void OnGoblinJumpOnJemmyBar()
    {
        if (onGoblinJumpOnJemmyBar != null)
        {
            onGoblinJumpOnJemmyBar();
        }
    }

    private void OnGoblinFall()
    {
        if (onGoblinFall != null)
        {
            onGoblinFall();
        }
    }
}
