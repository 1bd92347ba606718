/*
 * Scales x and y by 16:9 over the viewport aspect ratio once in Awake, e.g. aspect 2 gives about
 * 0.889, keeping z.
 */
using UnityEngine;

public class TransformScalerBasedOnAspect : MonoBehaviour
{
    private void Awake()
    {
        float scale = (16f / 9f) / PersistentSingleton<CameraManager>.instance.GetViewportAspectRatio();
        transform.localScale = new Vector3(scale, scale, transform.localScale.z);
    }
}
