/*
 * Adds a distortion pass to the camera: a child camera renders only the `cullingMask` layers into
 * a reduced render texture, and the main camera's image is blitted through a material that reads
 * that texture as `_Mask`. With quality None the component destroys itself before anything is
 * created, and OnDestroy removes the child camera.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class DistortionCameraEffect : MonoBehaviour
{
    public Camera DistortionCamera { get; set; }
    public Camera Camera { get; set; }
    public LayerMask cullingMask;
    public Material mat;
    public int renderMaskTextureWidth = 512;

    /// <summary>
    /// RGB565 is used when supported, otherwise ARGB32.
    /// </summary>
    public RenderTextureFormat SupportedRTFormat
    {
        get
        {
            if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RGB565))
            {
                return RenderTextureFormat.RGB565;
            }
            return RenderTextureFormat.ARGB32;
        }
    }

    void Awake()
    {
        Camera = GetComponent<Camera>();
    }

    void Start()
    {
        if (PersistentSingleton<QualityManager>.instance.GameQuality == Quality.None)
        {
            Destroy(this);
            return;
        }
        GenerateDistortionCatchCamera();
    }

    void GenerateDistortionCatchCamera()
    {
        GameObject goDistortionCamera = new GameObject("DistortionCamera");
        DistortionCamera = goDistortionCamera.AddComponent<Camera>();
        DistortionCamera.CopyFrom(Camera);
        DistortionCamera.cullingMask = cullingMask;

        // Position the new camera.
        DistortionCamera.transform.parent = Camera.transform;
        DistortionCamera.transform.ResetLocals();

        // Pixels not covered by the distortion layers keep this fixed clear color in the mask.
        DistortionCamera.clearFlags = CameraClearFlags.SolidColor;
        DistortionCamera.backgroundColor = new Color(0.5f, 0.5f, 1);
        DistortionCamera.depthTextureMode = DepthTextureMode.None;

        float q = 1.0f;
        // Medium quality halves the mask. For example, 512 × 0.5 = 256 wide, and at aspect 16/9
        // the height is round(144.0) = 144.
        if (PersistentSingleton<QualityManager>.instance.GameQuality == Quality.Med)
        {
            q = 0.5f;
        }

        RenderTexture renderMaskRenderTexture = new RenderTexture(Mathf.RoundToInt(renderMaskTextureWidth*q), Mathf.RoundToInt(renderMaskTextureWidth*q / DistortionCamera.aspect),
            16, SupportedRTFormat);
        renderMaskRenderTexture.name = "DistortionMask";
        renderMaskRenderTexture.filterMode = FilterMode.Bilinear;
        renderMaskRenderTexture.autoGenerateMips = false;
        renderMaskRenderTexture.isPowerOfTwo = false;

        DistortionCamera.targetTexture = renderMaskRenderTexture;
        // The material is copied so that the mask texture is bound to this instance rather than to
        // the shared asset.
        mat = new Material(mat);
        mat.SetTexture("_Mask", renderMaskRenderTexture);

        // The viewport is reset to the full texture, because CopyFrom carries over the main
        // camera's rect.
        Rect rect = DistortionCamera.rect;
        rect.position = Vector2.zero;
        rect.height = 1f;
        rect.width = 1f;
        DistortionCamera.rect = rect;
    }

    void OnDestroy()
    {
        if (DistortionCamera)
        {
            // The child camera lives on its own GameObject, so it must be destroyed explicitly.
            Destroy(DistortionCamera.gameObject);
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, mat);
    }
}
