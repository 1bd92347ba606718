using UnityEngine;

/**
    Copies the enabled axes of the containing game object's rotation to the particle system
    startRotation3D property.
*/
[RequireComponent(typeof(ParticleSystem))]
public class ParticlesInheritRotation : MonoBehaviour {
    /// <summary>
    /// Copies the object's world rotation into startRotation3D every frame, one axis at a time.
    /// </summary>
    private ParticleSystem m_System;
    
    public bool xOn = true;
    public bool yOn = true;
    public bool zOn = true;

    void Awake() {
        m_System = this.GetComponent<ParticleSystem>();
    }

    void Update() {
        // Starts from the current value so that disabled axes keep whatever was set before.
        Vector3 rot = m_System.startRotation3D;
        if (xOn) {
            // eulerAngles is in degrees from 0 to 360, while startRotation3D takes radians, so 90
            // degrees becomes about 1.571.
            rot.x = Mathf.Deg2Rad * transform.rotation.eulerAngles.x;
        }

        if (yOn) {
            rot.y = Mathf.Deg2Rad * transform.rotation.eulerAngles.y;
        }

        if (zOn) {
            rot.z = Mathf.Deg2Rad * transform.rotation.eulerAngles.z;
        }

        m_System.startRotation3D = rot;
    }
}
