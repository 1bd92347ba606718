/*
 * Stretches a RectTransform's height so it fills the enclosing canvas's height minus heightMargin,
 * leaving its width as it was.
 */
using Foundation.Databinding;
using UnityEngine;

public class ScaleToFullscreen : MonoBehaviour
{
    public float heightMargin;

    private RectTransform canvasTransform;
    private RectTransform rectTransform;

    private bool isScaleFactorSet;
    private float scaleFactor = 1;

    public float ScaleFactor
    {
        get
        {
            CheckScale();
            return scaleFactor;
        }
    }

    /// <summary>
    /// Computes the factor once and caches it, e.g. canvas 1080, margin 80, rect 500 gives 2. It is
    /// not recomputed after Start changes the height.
    /// </summary>
    public void CheckScale()
    {
        if (!isScaleFactorSet)
        {
            if (canvasTransform == null)
                canvasTransform = gameObject.FindInParent<Canvas>().GetComponent<RectTransform>();

            if (rectTransform == null)
                rectTransform = GetComponent<RectTransform>();

            var screenHeight = canvasTransform.rect.height - heightMargin;
            scaleFactor = screenHeight/rectTransform.rect.height;

            isScaleFactorSet = true;
        }
    }

    void Start()
    {
        CheckScale();
        this.rectTransform.sizeDelta = new Vector2(rectTransform.rect.width, rectTransform.rect.height * ScaleFactor);
    }
}
