/*
 * Drives an Image from three bindings: Sprite sets the picture, Colors supplies a palette and
 * ColorIx picks one palette entry as the tint. Init runs once, caches the Image and records its
 * starting sprite as the fallback. The tint is applied only after both the palette and the index
 * have arrived, and it is applied again whenever either one changes.
 */
namespace Foundation.Databinding
{
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding;

[AddComponentMenu ("Foundation/Databinding/ImageBinderMultiColor")]
[RequireComponent(typeof(Image))]
public class ImageBinderMultiColor : BindingBase
{
  protected bool IsInit;

  /// <summary>
  /// Sprite the Image had at Init, restored when the bound value is neither a texture nor a sprite.
  /// </summary>
  protected Sprite original;

  protected Image Target;
  
  /// <summary>
  /// The Init flags keep UpdateColorsUsingIx from indexing before both the palette and the index
  /// are known.
  /// </summary>
  private int currentColorIx;
  private bool currentColorIxInit;
  private Color[] currentColors;
  private bool currentColorsInit;

  [HideInInspector]
  public BindingBase.BindingInfo ColorIxBinding = new BindingBase.BindingInfo()
  {
    BindingName = "ColorIx",
    Filters = BindingBase.BindingFilter.Properties,
    FilterTypes = new System.Type[] { typeof(int) }
  };
  [HideInInspector]
  public BindingBase.BindingInfo ColorsBinding = new BindingBase.BindingInfo()
  {
    BindingName = "Colors",
    Filters = BindingBase.BindingFilter.Properties,
    FilterTypes = new System.Type[] { typeof(Color[]) }
  };
  [HideInInspector]
  public BindingBase.BindingInfo SpriteBinding = new BindingBase.BindingInfo()
  {
    BindingName = "Sprite"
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
    original = this.Target.sprite;

    SpriteBinding.Action = UpdateLabel;
    SpriteBinding.Filters = BindingBase.BindingFilter.Properties;
    SpriteBinding.FilterTypes = new System.Type[] { typeof(Texture2D), typeof(Sprite) };

    ColorsBinding.Action = UpdateColors;
    ColorIxBinding.Action = UpdateColorIx;
  }

  private void UpdateLabel (object arg)
  {
    if (Target) {
      if (arg is Texture2D) {
        Texture2D texture = (Texture2D)arg;
        // Each texture value builds a new Sprite covering the whole texture, with a zero pivot,
        // meaning the bottom-left corner.
        Target.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
      } else if (arg is Sprite) {
        Sprite sprite = (Sprite)arg;
        Target.sprite = sprite;
      } else {
        // Null or any other type restores the original sprite.
        Target.sprite = original;
      }
    } else {
      Target.sprite = original;
    }
  }

  private void UpdateColors(object arg) {
    // Keeps the bound array itself, so the index is checked against its length on each update.
    currentColors = (Color[])arg;
    currentColorsInit = true;
    UpdateColorsUsingIx ();
  }
  
  private void UpdateColorIx(object obj) {
    currentColorIx = (int)obj;
    currentColorIxInit = true;
    UpdateColorsUsingIx ();
  }

  private void UpdateColorsUsingIx () {
    if (Target && currentColorsInit && currentColorIxInit) {
      // For example, with three colors, index 2 picks the third one; index 3 only logs a warning
      // and the tint stays unchanged.
      if (currentColorIx < currentColors.Length) {
        Target.color = currentColors [currentColorIx];
      } else {
        Debug.LogWarning (this.gameObject.name + ": Colors array don't have anything at index: " + currentColorIx);
      }
    }
  }
 }
}
