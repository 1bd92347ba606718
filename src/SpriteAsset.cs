/*
 * Asset that carries a Sprite; size is required, and the constructor without a bundle name leaves
 * Bundle empty.
 */
using UnityEngine;

public class SpriteAsset : Asset
{
	public SpriteAsset(Sprite sprite, double timestamp, string bundleName, int size)
	{
		this.Bundle = bundleName;
		this.Sprite = sprite;
		this.Timestamp = timestamp;
		this.Size = size;
	}
	public SpriteAsset(Sprite sprite, double timestamp, int size)
	{
		this.Bundle = string.Empty;
		this.Sprite = sprite;
		this.Timestamp = timestamp;
		this.Size = size;
	}

	public Sprite Sprite { get; set; }
}
