/*
 * Lets a keyboard key trigger the sibling ButtonBinder, either on every key release or only on two
 * releases close together. Update does nothing while the Button or binder is disabled or the
 * Button is not interactable. In double mode the first release stores its time and a second
 * release within 0.2 seconds calls the binder.
 */
namespace Foundation.Databinding {
  using UnityEngine;
  using UnityEngine.UI;
  using Foundation.Databinding;

  [AddComponentMenu("Foundation/Databinding/ButtonKey")]
  [RequireComponent(typeof(Button))]
  [RequireComponent(typeof (ButtonBinder))]
  public class ButtonKey:MonoBehaviour
  {
    protected ButtonBinder Binder;

    protected Button Button;

    public KeyCode Key;

    /// <summary>
    /// Time of the last unpaired key release; it is reset to zero after a pair fires.
    /// </summary>
    protected float lastHit;

    public bool RequireDouble;

    private void Awake ()
    {
      Binder = GetComponent<ButtonBinder> ();
      Button = GetComponent<Button> ();
    }

    private void Update ()
    {
      if (!(Button.enabled && Binder.enabled && Button.IsInteractable ())) {
        return;
      }

      if (Input.GetKeyUp (Key)) {
        if (RequireDouble) {
          // For example, a release at 5.0 s stores 5.0; a release at 5.15 s passes because 5.2 >
          // 5.15, and the reset makes a third release start a new pair.
          if (lastHit + 0.2f > Time.time) {
            Binder.Call ();
            lastHit = 0f;
          }
          else {
            lastHit = Time.time;
          }
        }
        else {
          Binder.Call ();
        }
      }
    }
  }
}
