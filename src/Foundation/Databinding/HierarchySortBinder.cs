/*
 * Moves this GameObject to the first or last place among its siblings each time the bound
 * HierarchySort value arrives. None leaves the order alone. Because every update applies the move
 * again, sending First again brings the object back to the front after siblings have been added.
 */
namespace Foundation.Databinding {
  using UnityEngine;
  using UnityEngine.UI;
  using Foundation.Databinding;

  [AddComponentMenu ("Foundation/Databinding/HierarchySortBinder")]
  public class HierarchySortBinder : BindingBase {
    protected bool IsInit;

    [HideInInspector]
    public BindingBase.BindingInfo ValueBinding = new BindingBase.BindingInfo ()
    {
      Filters = BindingBase.BindingFilter.Properties,
      FilterTypes = new System.Type[] { typeof(BindingBase.HierarchySort) },
      BindingName = "HierarchySort"
    };

    private void Awake () {
      this.Init ();
    }

    public override void Init () {
      if (IsInit) {
        return;
      }

      IsInit = true;

      ValueBinding.Action = UpdateState;
    }

    private void UpdateState (object arg) {
      // A null value fails the unboxing; any value other than the three listed is ignored.
      switch ((BindingBase.HierarchySort)arg) {
      case BindingBase.HierarchySort.None:
        break;
      case BindingBase.HierarchySort.First:
        this.gameObject.transform.SetAsFirstSibling ();
        break;
      case BindingBase.HierarchySort.Last:
        this.gameObject.transform.SetAsLastSibling ();
        break;
      }
    }
  }
}
