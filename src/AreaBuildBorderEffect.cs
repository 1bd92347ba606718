/*
 * Renders a build-area mask for the camera it sits on and blends it over the camera image with a
 * fade. Start creates a child camera that draws the scene with a replacement shader into a small
 * render texture, publishes global mask and limit values, and then fades in or out depending on
 * quality. Fading works through `state` (0 in, 1 out) and `progress`, which Update moves toward
 * its end value and passes to the material as `_Progress`. When a fade-out ends, the component
 * disables itself, and OnDisable then deactivates the child camera; FadeIn re-enables both.
 */
using Core.InitData;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class AreaBuildBorderEffect : MonoBehaviour
{
    public Camera AreaCamera { get; set; }
    public Camera Camera { get; set; }
    public Material mat;
    public Shader replacementShader;
    public Shader replacementShaderForPreview;
    public int renderMaskTextureWidth = 512;
    public string replacementTag = "ReplacementTag";
    public float fadeInSpeed = 1;
    public float fadeOutSpeed = 1;

    float progress;
    int state;
    bool isPreviewMode;

    public int State
    {
        get { return state; }
    }

    /// <summary>
    /// Prefers the single-channel R8 format for the mask, then RGB565, and falls back to ARGB32
    /// when neither is supported.
    /// </summary>
    public RenderTextureFormat SupportedRTFormat
    {
        get
        {
            if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.R8))
            {
                return RenderTextureFormat.R8;
            }
            else if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RGB565))
            {
                return RenderTextureFormat.RGB565;
            }
            return RenderTextureFormat.ARGB32;
        }
    }

    /// <summary>
    /// Static, so it can be called whenever the local user's level changes; it does nothing when no
    /// MapSettings instance exists.
    /// </summary>
    public static void UpdateLimitsView()
    {
        if (DestroyableSingleton<MapSettings>.instance)
        {
            float lengthFactor = PersistentSingleton<InitDataManager>.instance.GetBuildLimitLengthFactor(User.LocalUser.Level);
            // A factor at or near 1 is raised to 2. For example, factor 0.5 with mapSize.x 100
            // gives a length of 50, while factor 1.0 gives 200.
            if (lengthFactor >= 0.99f)
                lengthFactor = 2;

            float lengthInPx = lengthFactor * DestroyableSingleton<MapSettings>.instance.mapSize.x;
            var leftTop = DestroyableSingleton<MapSettings>.instance.AvgArenaLimisLeft;
            // The xyz of AvgArenaLimisLeft and the computed length are packed into one vector for
            // shaders to read as `_BuildAreaPosLimits`.
            Vector4 areaParams = new Vector4(leftTop.x, leftTop.y, leftTop.z, lengthInPx);
            Shader.SetGlobalVector("_BuildAreaPosLimits", areaParams);
        }
    }

    /// <summary>
    /// Restarts from zero and re-enables the component, so Update runs again and OnEnable
    /// reactivates the child camera.
    /// </summary>
    public void FadeIn()
    {
        state = 0;
        progress = 0;
        enabled = true;
    }

    /// <summary>
    /// Starts from 1 whatever the current progress is, so an effect that is partly faded in jumps
    /// to full before fading. The component stays enabled until Update brings progress below zero.
    /// </summary>
    public void FadeOut()
    {
        state = 1;
        progress = 1;
    }

    public void SetPreviewMode(bool isPreviewMode)
    {
        this.isPreviewMode = isPreviewMode;
        // The child camera is assumed to exist, so this must not be called before Start has run
        // GenerateAreaCamera.
        if (isPreviewMode)
        {
            AreaCamera.SetReplacementShader(replacementShaderForPreview, replacementTag);
        }
        else
        {
            AreaCamera.SetReplacementShader(replacementShader, replacementTag);
        }
    }

    void Awake()
    {
        // Cached in Awake so it is ready before Start copies its settings to the child camera.
        Camera = GetComponent<Camera>();
    }

    void Start()
    {
        // The child camera and the material copy must exist before FadeIn or FadeOut, because
        // Update writes to `mat`.
        GenerateAreaCamera();
        Shader.SetGlobalTexture("_BuildAreaMask", DestroyableSingleton<MapSettings>.instance.buildAreaMask);
        Shader.SetGlobalVector("_BuildAreaParams", DestroyableSingleton<MapSettings>.instance.buildAreaMaskShaderParams);
        UpdateLimitsView();

        if (PersistentSingleton<QualityManager>.instance.GameQuality == Quality.Hi || PersistentSingleton<QualityManager>.instance.GameQuality == Quality.VeryHi)
        {
            FadeIn();
        }
        else
        {
            // On lower quality the effect starts at full strength and fades out, after which the
            // component disables itself.
            FadeOut();
        }
    }

    void OnEnable()
    {
        if (AreaCamera)
        {
            AreaCamera.gameObject.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (AreaCamera)
        {
            AreaCamera.gameObject.SetActive(false);
        }
    }

    void GenerateAreaCamera()
    {
        // CopyFrom gives the child camera the same view and projection as the main camera. Because
        // it is parented with reset local transforms, it then follows the main camera.
        GameObject goAreaCamera = new GameObject("AreaCamera");
        AreaCamera = goAreaCamera.AddComponent<Camera>();
        AreaCamera.CopyFrom(Camera);
        AreaCamera.SetReplacementShader(replacementShaderForPreview, replacementTag);
        LayerMask layerAreaCamera = Camera.cullingMask;

        // Position the new camera.
        AreaCamera.transform.parent = Camera.transform;
        AreaCamera.transform.ResetLocals();

        // The height keeps the camera aspect. For example, a width of 512 at aspect 16/9 gives
        // floor(288.0) = 288. The 16 requests a 16-bit depth buffer.
        RenderTexture renderMaskRenderTexture = new RenderTexture(renderMaskTextureWidth, Mathf.FloorToInt(renderMaskTextureWidth / AreaCamera.aspect),
            16, SupportedRTFormat);
        renderMaskRenderTexture.name = "BuildAreaMaskRendered";
        renderMaskRenderTexture.filterMode = FilterMode.Bilinear;
        renderMaskRenderTexture.autoGenerateMips = false;
        renderMaskRenderTexture.isPowerOfTwo = false;

        AreaCamera.targetTexture = renderMaskRenderTexture;
        // The material is copied so that `_Mask` and `_Progress` are set on this instance only,
        // not on the asset assigned in the inspector.
        mat = new Material(mat);
        mat.SetTexture("_Mask", renderMaskRenderTexture);

        // The viewport is forced to cover the whole texture, because CopyFrom also copies the main
        // camera's viewport rect.
        Rect rect = AreaCamera.rect;
        rect.x = 0;
        rect.position = new Vector2(0, 0);
        rect.width = 1;
        rect.height = 1;
        AreaCamera.rect = rect;
    }

    void Update()
    {
        // Once the target is reached, the method returns early and the material is no longer
        // written each frame.
        if ((state == 0 && progress >= 1.0f) || (state == 1 && progress <= 0.0f))
        {
            return;
        }
        if (state == 0)
        {
            // With fadeInSpeed 1 the fade takes about one second. At 60 fps that is about 60 steps
            // of roughly 0.0167.
            progress += fadeInSpeed * Time.deltaTime;
            if (progress > 1.0f)
            {
                progress = 1.0f;
            }
        }
        else
        {
            progress -= fadeOutSpeed * Time.deltaTime;
            if (progress < 0.0f)
            {
                progress = 0;
                // Disabling here also hides the child camera through OnDisable, and it stops the
                // blit in OnRenderImage.
                enabled = false;
            }
        }

        mat.SetFloat("_Progress", progress);
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, mat);
    }
}
