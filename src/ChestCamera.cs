/*
 * Shakes a camera by adding random x/y offsets to its local position each frame, then restores a
 * default world position and rotation stored by Initialize. Only one shake coroutine runs at a
 * time; starting a shake, interrupting it or disabling the object resets the camera to the
 * defaults.
 */
using System;
using System.Collections;
using UnityEngine;

public class ChestCamera : MonoBehaviour
{
    private Vector3 defaultCameraPosition;
    private Quaternion defaultCameraRotation;
    private Camera cam;
    private float shakeFactor;
    private float shakingDuration;
    private IEnumerator shakeCoroutine;
    private static System.Random random = new System.Random();

    public Camera Camera
    {
        get { return cam ?? (cam = GetComponent<Camera>()); }
        private set { cam = value; }
    }

    /// <summary>
    /// Reads and sets the GameObject's active state, not the Camera component.
    /// </summary>
    public bool Enabled {
        get{return gameObject.activeInHierarchy;}
        set{gameObject.SetActive(value);}
    }

    public void Initialize(Vector3 defaultPosition, Quaternion defaultRotation)
    {
        defaultCameraPosition = defaultPosition;
        defaultCameraRotation = defaultRotation;
    }

    private void Awake()
    {
        Camera = GetComponent<Camera>();
    }

    public void CameraShake(float factor, float time)
    {
        // Any running shake is stopped first, which zeroes duration and factor, so a new call
        // restarts the shake with the new factor and time rather than extending the old one.
        InterruptShakeCoroutine();
        if (shakingDuration <= 0)
        {
            shakingDuration += time;
            if (factor > shakeFactor)
            {
                shakeFactor = factor;
            }
            StartCoroutine(shakeCoroutine = DoShake2());
        }
        else
        {
            shakingDuration += time;
        }
    }

    IEnumerator DoShake2()
    {
        float elapsed = 0.0f;
        while (elapsed < shakingDuration)
        {
            float percentComplete = elapsed / shakingDuration;
            // Damping keeps full strength for the first 75% of the time and then falls linearly to
            // zero; at 87.5% done, 4*0.875-3 = 0.5 gives half strength.
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
            float x = (float) random.NextDouble()*2.0f - 1.0f;
            float y = (float) random.NextDouble()*2.0f - 1.0f;
            float z = (float) random.NextDouble()*2.0f - 1.0f;
            x *= shakeFactor * damper;
            y *= shakeFactor * damper;

            Vector3 newPos = new Vector3(x, y, 0f);
            // Offsets accumulate frame by frame instead of swinging around a fixed point; the
            // reset at the end restores the pose.
            Camera.transform.localPosition += newPos;

            // Dividing by timeScale counts the shake in unscaled time, so slow motion does not
            // stretch it.
            elapsed += Time.deltaTime / Time.timeScale;

            yield return null;
        }
        shakingDuration = 0;
        shakeFactor = 0;

        ResetPositionAndRotationToDefault();
    }

    public void ResetPositionAndRotationToDefault()
    {
        Camera.transform.position = defaultCameraPosition;
        Camera.transform.rotation = defaultCameraRotation;
    }

    public void InterruptShakeCoroutine()
    {
        if (shakeCoroutine != null)
        {
            StopCoroutine(shakeCoroutine);
            shakeCoroutine = null;
            shakingDuration = 0;
            shakeFactor = 0;

            ResetPositionAndRotationToDefault();
        }
    }

    /// <summary>
    /// Disabling mid-shake returns the camera to its default pose.
    /// </summary>
    public void OnDisable()
    {
        InterruptShakeCoroutine();
    }
}
