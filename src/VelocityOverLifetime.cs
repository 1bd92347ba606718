/*
 * Moves the transform with a velocity read from three curves over `lifeTime` seconds of real time,
 * so the movement ignores the time scale. Awake starts it at once, Play restarts it, and
 * `onFinished` fires once when the time is up or when CallOnFinished is called.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class VelocityOverLifetime : MonoBehaviour
{
    public float lifeTime = 1.0f;
    public float power = 1.0f;
    public AnimationCurve xCurve;
    public AnimationCurve yCurve;
    public AnimationCurve zCurve;

    public event Action onFinished;

    /// <summary>
    /// A value of -1 means Play has not run yet, and Update does nothing until it does.
    /// </summary>
    private float startTime = -1.0f;
    private Transform trans;
    private float lastUpdateTime;

    public void Play()
    {
        lastUpdateTime = startTime = Time.realtimeSinceStartup;
        trans = transform;
    }

    public void Update()
    {
        if (startTime <= 0.0f || trans == null)
        {
            return;
        }
        if (startTime + lifeTime > Time.realtimeSinceStartup)
        {
            // The curves are sampled at normalized time from 0 to 1. Each curve value is a
            // velocity multiplied by power and by the real seconds since the last step: a value of
            // 2 with power 1 over 0.5 s moves 1 unit.
            float time = (Time.realtimeSinceStartup - startTime) / lifeTime;
            Vector3 pos = trans.position;
            float timeDiff = power * (Time.realtimeSinceStartup - lastUpdateTime);
            pos += new Vector3(xCurve.Evaluate(time) * timeDiff, yCurve.Evaluate(time) * timeDiff, zCurve.Evaluate(time) * timeDiff);
            trans.position = pos;
            lastUpdateTime = Time.realtimeSinceStartup;
        }
        else if (onFinished != null)
        {
            onFinished();
            // Cleared after firing so that the handlers run only once per subscription.
            onFinished = null;
        }
    }

    /// <summary>
    /// Lets a caller fire the finish handlers early. Update will not fire them again because they
    /// are cleared here.
    /// </summary>
    public void CallOnFinished()
    {
        if (onFinished != null)
        {
            onFinished();
            onFinished = null;
        }
    }

    private void Awake()
    {
        Play();
    }
}
