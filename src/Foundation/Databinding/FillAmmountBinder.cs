/*
 * Copies a float binding into an Image's fillAmount. Init runs once, caches the Image, routes the
 * binding to UpdateFill and limits it to float properties.
 */
namespace Foundation.Databinding {
  using UnityEngine;
  using UnityEngine.UI;
  using Foundation.Databinding;

  [AddComponentMenu("Foundation/Databinding/FillAmmountBinder")]
  [RequireComponent(typeof(Image))]
  public class FillAmmountBinder:BindingBase
  {
    protected bool IsInit;

    protected Image Target;

    [HideInInspector]
    public BindingBase.BindingInfo FillValueBinding = new BindingBase.BindingInfo()
    {
      BindingName = "FillValue"
    };

    protected void Awake ()
    {
      this.Init ();
    }

    public override void Init ()
    {
      if (IsInit) {
        return;
      }

      IsInit = true;

      Target = this.GetComponent<Image> ();

      FillValueBinding.Action = UpdateFill;
      FillValueBinding.Filters = BindingBase.BindingFilter.Properties;
      FillValueBinding.FilterTypes = new System.Type[] { typeof(float) };
    }

    private void UpdateFill (object arg)
    {
      // Unity's object test skips the write when the Image is missing or destroyed.
      if (Target) {
        // The value must be a boxed float; a boxed int or double fails this cast.
        Target.fillAmount = (float)arg;
      }
    }
  }
}
