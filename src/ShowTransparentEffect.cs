/*
 * Makes the attached camera draw the scene with a replacement shader that is found by name at
 * Start.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class ShowTransparentEffect : MonoBehaviour
{

    Camera cam;

    void Awake()
    {
        cam = GetComponent<Camera>();
    }

    void Start()
    {
        Shader replace = Shader.Find("Galmetec/Replacement/TransparentShow");
        // Objects are matched to the replacement subshader by their `RenderType` tag value.
        // Objects whose tag matches no subshader are not drawn by this camera.
        cam.SetReplacementShader(replace, "RenderType");
    }
}
