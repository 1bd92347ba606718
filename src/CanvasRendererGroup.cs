/*
 * Caches the CanvasRenderer, ProImage, TextMeshProUGUI and TMP_SubMeshUI components under this
 * object and pushes one shared color or alpha onto them. The lists are a snapshot filled by
 * RefreshRenderersList in Awake, so children added later are not affected until it is called
 * again. It also runs in edit mode.
 */
using UIPro;
using UnityEngine;
using TMPro;

[ExecuteInEditMode]
public class CanvasRendererGroup : MonoBehaviour
{
    private CanvasRenderer[] renderers;
    public CanvasRenderer[] Renderers { get { return renderers; } }

    private ProImage[] proImagesRenderers;
    private TextMeshProUGUI[] textMeshProRenderers;
    private TMP_SubMeshUI[] textMeshProSubMeshRenderers;   // The parent TextMeshProUGUI cannot be updated, we need to work with submesh children

    [SerializeField] Color color = new Color(1f, 1f, 1f, 1f);
    [SerializeField] [Range(0f, 1f)] float alpha = 1f;
    public bool refreshColorsOnAwake = true;


    [SerializeField]
    public Color Color { get { return color; } set { color = value; RefreshColors(); } }
    [SerializeField]
    public float Alpha { get { return alpha; } set { alpha = value; RefreshAlphas(); } }

    /// <summary>
    /// Inactive children are included by default, so hidden elements already hold the group color
    /// when they are shown.
    /// </summary>
    public void RefreshRenderersList(bool includeInactiveObjects = true)
    {
        renderers = GetComponentsInChildren<CanvasRenderer>(includeInactiveObjects);
        proImagesRenderers = GetComponentsInChildren<ProImage>(includeInactiveObjects);
        textMeshProRenderers = GetComponentsInChildren<TextMeshProUGUI>(includeInactiveObjects);
        textMeshProSubMeshRenderers = GetComponentsInChildren<TMP_SubMeshUI>(includeInactiveObjects);
    }

    // Coloring
    // ---------------------------------
    [System.Obsolete("We don't use refreshing colors on canvas renderers because of ProUI")]
    public void RefreshColors()
    {
        // Each array stays null until RefreshRenderersList runs; the null checks make every
        // refresh a no-op before that.
        if (renderers != null)
            foreach (CanvasRenderer r in renderers)
                r.SetColor(color);
    }

    public void RefreshProImagesColors()
    {
        if (proImagesRenderers != null)
            foreach (ProImage i in proImagesRenderers)
                i.color = color;
    }

    public void RefreshTextMeshProColors()
    {
        if (textMeshProRenderers != null)
            foreach (TextMeshProUGUI t in textMeshProRenderers)
                t.color = color;

        if (textMeshProSubMeshRenderers != null)
            foreach (TMP_SubMeshUI tt in textMeshProSubMeshRenderers)
                tt.color = color;
    }

    public void RefreshProImagesAndTextMeshProColors()
    {
        RefreshProImagesColors();
        RefreshTextMeshProColors();
    }

    public void RefreshAlphas()
    {
        // Only alpha is replaced, so each element keeps its own RGB; for example red (1, 0, 0, 1)
        // with Alpha 0.5 becomes (1, 0, 0, 0.5).
        if (proImagesRenderers != null)
            foreach (ProImage i in proImagesRenderers)
                i.color = new Color(i.color.r, i.color.g, i.color.b, Alpha);

        if (textMeshProRenderers != null)
            foreach (TextMeshProUGUI t in textMeshProRenderers)
                t.color = new Color(t.color.r, t.color.g, t.color.b, Alpha);

        // Submeshes take alpha directly, since their parent text cannot update them.
        if (textMeshProSubMeshRenderers != null)
            foreach (TMP_SubMeshUI tt in textMeshProSubMeshRenderers)
                tt.alpha = Alpha;
    }


    void Awake()
    {
        RefreshRenderersList();
        // With refreshColorsOnAwake off, children keep their own colors until a refresh is called.
        if (refreshColorsOnAwake)
            RefreshProImagesAndTextMeshProColors();
    }
}
