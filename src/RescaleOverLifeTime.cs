/*
 * Moves the local scale toward `scale` each frame. The interpolation factor grows from 0 at enable
 * to 1 at `lifeTime`, when the scale reaches the target exactly.
 */
using UnityEngine;

public class RescaleOverLifeTime : MonoBehaviour
{
    public Vector3 scale;
    public float lifeTime;

    float startTime;
    Transform trans;

    void Awake()
    {
        trans = transform;
    }

    void OnEnable()
    {
        startTime = Time.time;
    }

    void Update()
    {
        // Each frame lerps from the current scale, so the approach eases in. After lifeTime the
        // factor is clamped to 1 and the scale stays at the target.
        trans.localScale = Vector3.Lerp(trans.localScale, scale, ((Time.time - startTime) / lifeTime));
    }
}
