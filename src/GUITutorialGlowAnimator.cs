/*
 * Pulses the glow image every frame, also in edit mode, by scaling it to 1 + amplitude × sin(speed
 * × real time).
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUITutorialGlowAnimator : MonoBehaviour
{
	public UIPro.ProImage glowImage;

	public float speed;
	public float amplitude;

    void Update()
    {
	    glowImage.SetVerticesDirty();
	    
        glowImage.transform.localScale = Vector3.one * (1 + amplitude * (float)Mathf.Sin(speed * Time.realtimeSinceStartup));
    }
}
