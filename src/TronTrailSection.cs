/*
 * One trail sample: position, up direction and the time it was recorded.
 */
using UnityEngine;

internal class TronTrailSection {
    public Vector3 point;
    public Vector3 upDir;
    public float time;

    public TronTrailSection() {

    }
    public TronTrailSection(Vector3 p, float t) {
        this.point = p;
        this.time = t;
    }
}
