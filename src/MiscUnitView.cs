/*
 * Base view that caches its transform in Awake. On destruction it runs the subclass hook, then
 * fires onDestroy once and clears its subscribers.
 */
using System;
using ZenleRix;
using UnityEngine;

public class MiscUnitView : MonoBehaviour
{
    public Transform Trans { get; private set; }

    public event Action<MiscUnitView> onDestroy;

    protected virtual void Awake()
    {
        Trans = transform;
    }

    void OnDestroy()
    {
        OnDestroyInternal();
        if (onDestroy != null)
        {
            onDestroy(this);
            onDestroy = null;
        }
    }

    protected virtual void OnDestroyInternal()
    {

    }
}
