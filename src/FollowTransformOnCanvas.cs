using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Followers the target on canvas.
/// </summary>
public class FollowTransformOnCanvas : MonoBehaviour {

    /// <summary>
    /// Sets the offset.
    /// </summary>
    /// <param name="offset">Offset.</param>
    public void SetOffset(Vector3 offset) {
        this.offset = offset;
    }

    /// <summary>
    /// Sets the target.
    /// </summary>
    /// <param name="target">Target.</param>
    /// <param name="offset">Offset.</param>
    /// <param name="canvas">Canvas.</param>
    public void SetTarget(Transform target, Vector3 offset, Canvas canvas) {
        this.target = target;
        this.offset = offset;
        this.canvas = canvas;
        // Places the element at once, but only if updateInterval has passed since the last move.
        this.Update();
    }

    /// <summary>
    /// Gets or sets the trans.
    /// </summary>
    /// <value>The trans.</value>
    public RectTransform Trans {
        get;
        set;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    public void Update()
    {
        // Moves at most once per updateInterval; with 0 it moves every frame.
        if (Trans && canvas && target && lastUpdateTime + updateInterval <= Time.time)
        {
            lastUpdateTime = Time.time;
            UpdateNow();
        }
    }

    /// <summary>
    /// Updates the now.
    /// </summary>
    public void UpdateNow()
    {
        // Offset is in world units, added before the point is projected onto the canvas.
        Trans.anchoredPosition =
            canvas.WorldToCanvas(target.position + offset);
    }

    /// <summary>
    /// The target.
    /// </summary>
    public Transform target;
    /// <summary>
    /// The offset.
    /// </summary>
    public Vector3 offset;
    /// <summary>
    /// The canvas.
    /// </summary>
    public Canvas canvas;
    /// <summary>
    /// The update interval.
    /// </summary>
    public float updateInterval;
    
    private float lastUpdateTime;

    private void Awake() {
        Trans = GetComponent<RectTransform>();
    }
}
