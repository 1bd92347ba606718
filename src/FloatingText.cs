/*
 * Single bindable floating-message view that other code reaches through the static instance, which
 * Awake sets. Show restarts the child Animator's "Show" state from the beginning and pushes the
 * new text and colour to bindings.
 */
using UnityEngine;
using UnityEngine.UI;
using Foundation;

public class FloatingText : GUIViewModel
{
    public static FloatingText instance;

    private string floatingTextContent;
    private Color textColor = Color.white;

    private Animator animator;

    public string FloatingTextContent
    {
        get
        {
            return floatingTextContent;
        }
        set
        {
            floatingTextContent = value;
            NotifyProperty("FloatingTextContent", FloatingTextContent);
        }
    }

    public Color TextColor
    {
        get
        {
            return textColor;
        }
        set
        {
            textColor = value;
            NotifyProperty("TextColor", TextColor);
        }
    }

    public void Show(string text, Color? color = null)
    {
        // Playing at normalized time 0 restarts the animation even if a previous message is still
        // animating.
        animator.Play("Show", 0, 0);
        FloatingTextContent = text;
        // A null colour falls back to white, so each call resets any earlier colour.
        TextColor = color != null ? (Color)color : Color.white;
    }

    public void ShowRequestFail()
    {
        Show(LocalizationService.Instance.Get("FLOATING_TEXT_REQUEST_FAIL"), Color.red);
    }

    protected override void Awake()
    {
        base.Awake();

        instance = this;

        animator = GetComponentInChildren<Animator>();
    }
}
