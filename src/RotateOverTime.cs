/*
 * Spins the transform by `speed` degrees per axis each frame, scaled by the time scale.
 */
using UnityEngine;

public class RotateOverTime : MonoBehaviour
{
    public Vector3 speed;
    Transform trans;

    void Start()
    {
        trans = transform;
    }

    void Update()
    {
        // Multiplying by timeScale makes the rotation stop when the game is paused at time scale
        // 0. The step is per frame, not per second.
        trans.Rotate(speed * Time.timeScale);
    }
}
