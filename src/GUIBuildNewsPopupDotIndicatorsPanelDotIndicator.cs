/*
 * A single page dot whose IsActive state is exposed as a bindable property; Activate and
 * Deactivate set it and play the matching animator state. The Animator is taken from the same
 * GameObject in Awake, so both calls need Awake to have run.
 */
using Foundation.Databinding;
using UnityEngine;

public class GUIBuildNewsPopupDotIndicatorsPanelDotIndicator : ObservableBehaviour
{
    public bool IsActive
    {
        get
        {
            return this.isActive;
        }
        set
        {
            this.isActive = value;
            NotifyProperty("IsActive", IsActive);
        }
    }
   
    private Animator animator;
    private bool isActive;
    
    protected override void Awake()
    {
        base.Awake();
        
        animator = GetComponent<Animator>();
    }

    public void Activate()
    {
        IsActive = true;
        animator.Play("Activate");
    }

    public void Deactivate()
    {
        IsActive = false;
        animator.Play("Deactivate");
    }
}
