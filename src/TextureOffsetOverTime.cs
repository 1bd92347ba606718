/*
 * Scrolls a material's texture offset by `speed` UV units per second, starting from the offset the
 * material has at Start.
 */
using UnityEngine;

public class TextureOffsetOverTime : MonoBehaviour
{
    public Vector2 speed;
    public string textureParamName = "_MainTex";
    public Renderer rendererTarget;

    Material material;
    Vector2 currentOffset;

    void Start()
    {
        if (rendererTarget == null)
        {
            rendererTarget = GetComponent<Renderer>();
        }
        // Reading `.material` gives this renderer its own material instance, so other renderers
        // sharing the asset do not scroll.
        material = rendererTarget.material;
        currentOffset = material.GetTextureOffset(textureParamName);
    }

    void Update()
    {
        currentOffset += speed * Time.deltaTime;
        material.SetTextureOffset(textureParamName, currentOffset);
    }
}
