/*
 * Inspector data for a chest's look: renderers, animator, animation settings, shield and click
 * pointer. Shield renderers and visibility followers are found lazily, and SetShader swaps the
 * shader on the chest's materials.
 */
using UnityEngine;

public class UserChestSkin : MonoBehaviour
{
    public UserChestRenderSettings rendererSettings;

    [Space(10)]
    public Animator animator;

    [Header("Animation")]
    public UserChestAnimationSettings animationSettings;

    private Renderer[] shieldRenderers;
    /// <summary>
    /// Searches the shield's children, inactive ones included, on first access and caches the
    /// array; returns null while no shield is set.
    /// </summary>
    public Renderer[] ShieldRenderers
    {
        get
        {
            if (shieldRenderers == null && shield != null)
            {
                shieldRenderers = shield.GetComponentsInChildren<Renderer>(true);
            }
            return shieldRenderers;
        }
    }

    private VisibilityFollow[] shieldVisibilityFollows;
    public VisibilityFollow[] ShieldVisibilityFollows
    {
        get
        {
            if(shieldVisibilityFollows == null && shield != null)
            {
                shieldVisibilityFollows = shield.GetComponentsInChildren<VisibilityFollow>(true);
            }
            return shieldVisibilityFollows;
        }
    }



    [Header("Others")]
    public GameObject shield;

    public GameObject clickMePointer;
    public float clickMeOscilateSpeed = 3;
    public float openMeOscilateSpeed = 5;
    public Color openMePointerColor = new Color(1, 0, 0);

    /// <summary>
    /// Sets the shader on every material of the main and other renderers; Renderer.materials gives
    /// per-renderer instances, so shared materials on other objects keep their shader.
    /// </summary>
    public void SetShader(Shader shader)
    {
        if (rendererSettings.mainRenderer)
        {
            var materials = rendererSettings.mainRenderer.materials;
            for (int i = 0; i < materials.Length; ++i)
            {
                materials[i].shader = shader;
            }
        }
        if (rendererSettings.otherRenderers != null)
        {
            for (int rendererIndex = 0; rendererIndex < rendererSettings.otherRenderers.Length; ++rendererIndex)
            {
                var materials = rendererSettings.otherRenderers[rendererIndex].materials;
                for (int i = 0; i < materials.Length; ++i)
                {
                    materials[i].shader = shader;
                }
            }
        }
    }
}
