/*
 * Pushes Color and Alpha to a CanvasRendererGroup from Flag, Color and Alpha bindings. Init runs
 * once and records the group's starting color and alpha as both the defaults and the current
 * values. Without flagDependent, each Color or Alpha update is applied directly and the flag is
 * ignored. With flagDependent, nothing is applied until the flag has arrived; then true shows the
 * latest bound values and false shows the defaults. UpdateStateReady and UpdateStateFlag are
 * virtual so subclasses can change readiness and how the flag is computed.
 */
namespace Foundation.Databinding {
  using UnityEngine;
  using UnityEngine.UI;
  using Foundation.Databinding;

  [AddComponentMenu("Foundation/Databinding/CanvasRendererGroupBinder")]
  [RequireComponent(typeof(CanvasRendererGroup))]
  public class CanvasRendererGroupBinder : BindingBase {
    /// <summary>
    /// When set, the flag chooses between the bound values and the defaults captured at Init.
    /// </summary>
    public bool flagDependent;

    protected bool IsInit;

    protected CanvasRendererGroup canvasRendererGroup;

    protected bool currentFlag;
    protected bool currentFlagInit;

    protected Color currentColor;
    protected Color defaultColor;

    protected float currentAlpha;
    protected float defaultAlpha;

    [HideInInspector]
    public BindingBase.BindingInfo FlagBinding = new BindingBase.BindingInfo () { Filters = BindingBase.BindingFilter.Properties, 
      FilterTypes = new System.Type[] { typeof(bool) }, BindingName = "Flag" };
    [HideInInspector]
    public BindingBase.BindingInfo ColorBinding = new BindingBase.BindingInfo () { Filters = BindingBase.BindingFilter.Properties, 
      FilterTypes = new System.Type[] { typeof(Color) }, BindingName = "Color" };
    [HideInInspector]
    public BindingBase.BindingInfo AlphaBinding = new BindingBase.BindingInfo () { Filters = BindingBase.BindingFilter.Properties, 
      FilterTypes = new System.Type[] { typeof(float) }, BindingName = "Alpha" };

    protected virtual void Awake () {
      this.Init ();
    }

    public override void Init () {
      if (IsInit) {
        return;
      }

      IsInit = true;

      canvasRendererGroup = this.GetComponent<CanvasRendererGroup>();
      // Defaults are a snapshot taken once at Init; later changes made to the group elsewhere are
      // not what the false flag restores.
      currentColor = defaultColor = canvasRendererGroup.Color;
      currentAlpha = defaultAlpha = canvasRendererGroup.Alpha;

      FlagBinding.Action = UpdateFlag;
      ColorBinding.Action = UpdateColor;
      AlphaBinding.Action = UpdateAlpha;
    }

    private void UpdateFlag (object arg) {
      currentFlag = (bool)arg;
      currentFlagInit = true;
      UpdateState ();
    }

    private void UpdateColor (object arg) {
      // Stored even while the flag is false, so a later true flag shows the latest color.
      currentColor = (Color)arg;
      UpdateState ();
    } 

    private void UpdateAlpha (object arg) {
      currentAlpha = (float)arg;
      UpdateState ();
    }

    protected virtual bool UpdateStateReady () {
      // Same as !flagDependent || currentFlagInit: ready unless the flag is needed and has not
      // arrived yet.
      return flagDependent && !currentFlagInit ? false : true;
    }

    protected virtual bool UpdateStateFlag () {
      return currentFlag;
    }

    protected virtual void UpdateState () {
      if (!UpdateStateReady ()) {
        return;
      }

      bool flag = UpdateStateFlag ();

      Color color;
      if (flagDependent) {
        color = flag ? currentColor : defaultColor; 
      } else {
        color = currentColor;
      }
      float alpha;
      if (flagDependent) {
        // For example, with the flag false and Alpha bound to 0.3, the group keeps defaultAlpha;
        // when the flag turns true, alpha becomes 0.3.
        alpha = flag ? currentAlpha : defaultAlpha; 
      } else {
        alpha = currentAlpha;
      }

      canvasRendererGroup.Color = color;
      canvasRendererGroup.Alpha = alpha;
    }
  }
}
