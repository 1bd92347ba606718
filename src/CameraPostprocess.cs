/*
 * Applies one material to the camera's final image. When `renderToDepth` is set, it turns on the
 * depth texture and gives the shader a matrix that maps clip space back to world space.
 */
using UnityEngine;

public class CameraPostprocess : MonoBehaviour
{
    public Material mat;
    public bool renderToDepth;

    Camera cam;

    void Start()
    {
        cam = GetComponent<Camera>();
        if(renderToDepth)
        {
            cam.depthTextureMode = DepthTextureMode.Depth;
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if(renderToDepth)
        {
            // The inverse projection takes clip coordinates to camera space, and
            // cameraToWorldMatrix then takes them to world space. It is rebuilt every frame so
            // that it follows camera movement.
            mat.SetMatrix("_ClipToWorld", cam.cameraToWorldMatrix * cam.projectionMatrix.inverse);
        }
        Graphics.Blit(source, destination, mat);
    }
}
