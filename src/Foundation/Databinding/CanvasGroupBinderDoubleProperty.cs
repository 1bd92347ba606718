/*
 * Variant of the CanvasGroup binder that ORs two bool bindings, each optionally inverted, and
 * applies the same plain or inverse settings. Init replaces the base setup instead of calling it,
 * so it caches the group and clamps alphas itself. It routes ValueBinding to UpdateValue1Binding
 * instead of the base UpdateState. Nothing is written to the group until both bindings have
 * reported at least once; after that, every change from either one re-applies the result.
 */
namespace Foundation.Databinding {
  using UnityEngine;
  using UnityEngine.UI;
  using Foundation.Databinding;

  [AddComponentMenu ("Foundation/Databinding/CanvasGroupBinderDoubleProperty")]
  [RequireComponent (typeof(CanvasGroup))]
  public class CanvasGroupBinderDoubleProperty : CanvasGroupBinder {
    public bool invertValue;
    public bool invertValue2;
    [HideInInspector]
    public BindingBase.BindingInfo Value2Binding = new BindingBase.BindingInfo () { Filters = BindingBase.BindingFilter.Properties, 
      FilterTypes = new System.Type[] { typeof(bool) }, 
      BindingName = "Value 2" };

    private bool value1;
    private bool value2;
    /// <summary>
    /// These flags hold back the first update until both values are known, so one binding alone
    /// never decides the state.
    /// </summary>
    private bool value1Initialized;
    private bool value2Initialized;

    [ContextMenu("DoDebug")]
    public override void DoDebug () {
      base.DoDebug ();
      Debug.Log (Value2Binding.BindingName);
    }

    public override void Init () {
      if (IsInit) {
        return;
      }

      IsInit = true;

      canvasGroup = this.GetComponent<CanvasGroup>();
      alpha = CheckAlphaBounds (alpha);
      inverseAlpha = CheckAlphaBounds (inverseAlpha);

      ValueBinding.Action = UpdateValue1Binding;
      Value2Binding.Action = UpdateValue2Binding;
    }

    private void UpdateValue1Binding (object arg) {
      // Null counts as false, as in the base class.
      bool val = arg != null && (bool)arg;
      value1 = val;
      value1Initialized = true;
      if (value1Initialized && value2Initialized) {
        UpdateState ();
      }
    }

    private void UpdateValue2Binding (object arg) {
      bool val = arg != null && (bool)arg;
      value2 = val; 
      value2Initialized = true;
      if (value1Initialized && value2Initialized) {
        UpdateState ();
      }
    }

    /// <summary>
    /// Parameterless overload, separate from the base UpdateState(object), which this class never
    /// wires.
    /// </summary>
    private void UpdateState () {
      // For example, invertValue set, value1 true and value2 false gives false OR false, so the
      // inverse settings apply.
      bool val = (invertValue ? !value1 : value1) || (invertValue2 ? !value2 : value2);
      canvasGroup.alpha = val ? CheckAlphaBounds (alpha) : CheckAlphaBounds (inverseAlpha);
      canvasGroup.interactable = val ? interactable : inverseInteractable;
      canvasGroup.blocksRaycasts = val ? blocksRaycasts : inverseBlocksRaycasts;
      canvasGroup.ignoreParentGroups = val ? ignoreParentGroups : inverseIgnoreParentGroups;
    }
  }
}
