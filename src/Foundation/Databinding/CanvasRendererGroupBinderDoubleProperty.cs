/*
 * Adds a second flag binding to the renderer group binder. Init runs the base setup first, which
 * wires Flag, Color and Alpha and captures defaults, and then wires Flag2. In flag-dependent mode
 * both flags must have arrived before anything is applied. The flag used is Logic over the two
 * flags, each optionally inverted, with the chosen operator.
 */
namespace Foundation.Databinding {
  using UnityEngine;
  using UnityEngine.UI;
  using Foundation.Databinding;

  [AddComponentMenu("Foundation/Databinding/CanvasRendererGroupBinderDoubleProperty")]
  [RequireComponent(typeof(CanvasRendererGroup))]
  public class CanvasRendererGroupBinderDoubleProperty : CanvasRendererGroupBinder {
    public bool inverseFlag1;
    public bool inverseFlag2;
    public BindingBase.LogicOperator logicOperator;

    [HideInInspector]
    public BindingBase.BindingInfo Flag2Binding = new BindingBase.BindingInfo () { Filters = BindingBase.BindingFilter.Properties, 
      FilterTypes = new System.Type[] { typeof(bool) }, BindingName = "Flag 2" };

    protected bool currentFlag2;
    protected bool currentFlag2Init;

    override public void Init () {
      // Base Init also sets IsInit, so calling Init again still wires Flag2 again, which assigns
      // the same handler.
      base.Init ();

      Flag2Binding.Action = UpdateFlag2;
    }

    private void UpdateFlag2 (object arg) {
      currentFlag2 = (bool)arg;
      currentFlag2Init = true;
      UpdateState ();
    }

    protected override bool UpdateStateReady () {
      // For example, with flagDependent set and only the first flag received, this returns false
      // and the group stays unchanged.
      return flagDependent && !(currentFlagInit && currentFlag2Init) ? false : true;
    }

    protected override bool UpdateStateFlag () {
      // Used only in flag-dependent mode, because the base UpdateState ignores the flag otherwise.
      return Logic (logicOperator, inverseFlag1 ? !currentFlag : currentFlag, inverseFlag2 ? !currentFlag2 : currentFlag2);
    }
  }
}
