/*
 * Loads every asset of one type from a Resources path into a serialized array. Subclasses choose
 * that type through ReferenceType, and the two shown here fix it to Sprite and Texture.
 */
using UnityEngine;
using System;

public abstract class ReferenceHolder : MonoBehaviour 
{
    public abstract Type ReferenceType { get; }

    public UnityEngine.Object[] objects;
    public bool disableLoadButton;
    public string targetPath;

    public void Load()
    {
        // Replaces the whole array on each call. Both the path and the type decide which assets
        // are found, and the path is relative to a Resources folder.
        objects = Resources.LoadAll(targetPath, ReferenceType);
    }
}

public class SpriteReferenceHolder : ReferenceHolder
{
    public override Type ReferenceType
    {
        get
        {
            return typeof(Sprite);
        }
    }
}

public class TextureReferenceHolder : ReferenceHolder
{
    public override Type ReferenceType
    {
        get
        {
            return typeof(Texture);
        }
    }
}
