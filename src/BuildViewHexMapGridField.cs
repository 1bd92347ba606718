/*
 * Caches the tile's mesh renderer on Awake for the overlay to recolor.
 */
using UnityEngine;

public class BuildViewHexMapGridField:MonoBehaviour
{
    [System.NonSerialized]
    public Vector2 coordinatesOffset;
    [HideInInspector]
    public MeshRenderer renderer;

    void Awake() {
        renderer = GetComponent<MeshRenderer>();
    }
}
