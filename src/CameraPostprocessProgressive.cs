/*
 * Runs a timed full-screen material effect: `_Progress` rises from 0 to 1 over `fadeInTime`, holds
 * at 1, falls back to 0 by `lifeTime`, and then this component removes itself. Timing is counted
 * in scaled game time from Awake.
 */
using UnityEngine;

public class CameraPostprocessProgressive : MonoBehaviour
{
    public Material mat;
    public bool renderToDepth;
    public float lifeTime;
    public float fadeInTime = 1;
    public float fadeOutTime = 1;

    float awakeTime;
    float progress;

    void Awake()
    {
        awakeTime = Time.time;
    }

    void Start()
    {
        if(renderToDepth)
            gameObject.GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
    }

    void Update()
    {
        float destructionTime = awakeTime + lifeTime;
        if(destructionTime < Time.time)
        {
            // Only this component is destroyed. The camera and its GameObject stay.
            Destroy(this);
            return;
        }
        float dt = Time.time - awakeTime;
        // With lifeTime 5, fadeInTime 1 and fadeOutTime 1, dt 0.5 gives 0.5, dt 2 gives 1, and dt
        // 4.5 gives (5 − 4.5) / 1 = 0.5.
        if(dt < fadeInTime)
        {
            progress = dt / fadeInTime;
        }else if (dt < lifeTime - fadeOutTime)
        {
            progress = 1.0f;
        }else
        {
            progress = (lifeTime - dt) / fadeOutTime;
        }
        mat.SetFloat("_Progress", progress);
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        Graphics.Blit(source, destination, mat);
    }
}
