/*
 * Drives a CanvasGroup's alpha, interactable, blocksRaycasts and ignoreParentGroups from one bool
 * binding. True selects the plain fields and false selects the inverse fields. Init runs once,
 * from Awake or any earlier call, caches the CanvasGroup, clamps both alphas and routes
 * ValueBinding to UpdateState.
 */
namespace Foundation.Databinding {
  using UnityEngine;
  using UnityEngine.UI;
  using Foundation.Databinding;

  [AddComponentMenu ("Foundation/Databinding/CanvasGroupBinder")]
  [RequireComponent (typeof(CanvasGroup))]
  public class CanvasGroupBinder : BindingBase {
    public float alpha;
    public float inverseAlpha;
    public bool interactable;
    public bool inverseInteractable;
    public bool blocksRaycasts;
    public bool inverseBlocksRaycasts;
    public bool ignoreParentGroups;
    public bool inverseIgnoreParentGroups;

    /// <summary>
    /// Set on the first Init so repeated calls do not refetch the component or rewire the binding.
    /// </summary>
    protected bool IsInit;

    protected CanvasGroup canvasGroup;

    [HideInInspector]
    public BindingBase.BindingInfo ValueBinding = new BindingBase.BindingInfo () { Filters = BindingBase.BindingFilter.Properties, 
      FilterTypes = new System.Type[] { typeof(bool) }, 
      BindingName = "Value" };

    protected virtual void Awake () {
      this.Init ();
    }

    [ContextMenu("DoDebug")]
    public virtual void DoDebug () {
      Debug.Log (ValueBinding.BindingName);
    }

    public override void Init () {
      if (IsInit) {
        return;
      }

      IsInit = true;

      canvasGroup = this.GetComponent<CanvasGroup>();
      alpha = CheckAlphaBounds (alpha);
      inverseAlpha = CheckAlphaBounds (inverseAlpha);

      ValueBinding.Action = UpdateState;
    }

    protected virtual void UpdateState (object arg) {
      // A null value counts as false, so the inverse settings apply.
      bool val = arg != null && (bool)arg;
      // Clamped again because the public alpha fields can be changed after Init.
      canvasGroup.alpha = val ? CheckAlphaBounds (alpha) : CheckAlphaBounds (inverseAlpha);
      canvasGroup.interactable = val ? interactable : inverseInteractable;
      canvasGroup.blocksRaycasts = val ? blocksRaycasts : inverseBlocksRaycasts;
      canvasGroup.ignoreParentGroups = val ? ignoreParentGroups : inverseIgnoreParentGroups;
    }

    protected virtual float CheckAlphaBounds (float alpha) {
      // Limits alpha to 0..1: 1.5 becomes 1, -0.2 becomes 0 and 0.4 is kept.
      return alpha > 1f ? 1f : (alpha < 0f) ? 0f : alpha;
    }
  }
}
