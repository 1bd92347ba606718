/*
 * Serializable entry pairing a skin with its prefab name and the camera's local position and Euler
 * rotation used to frame it.
 */
using System;
using UnityEngine;



[Serializable]
public class SkinToRenderTextureInfo {
    public SkinToRenderTextureManager.Skin skin;

    /// <summary>
    /// Name of the prefab w/ skin.
    /// </summary>
    public string prefabName;
    public Vector3 cameraPosition;
    public Vector3 cameraRotation;

    public void SetCamera(Vector3 cameraPosition, Vector3 cameraRotation) {
        this.cameraPosition = cameraPosition;
        this.cameraRotation = cameraRotation;
    }
}
