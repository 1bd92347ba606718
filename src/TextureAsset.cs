/*
 * Asset that carries a Texture; the constructor without a bundle name stores an empty Bundle, and
 * size defaults to 0.
 */
using UnityEngine;

public class TextureAsset : Asset
{
	public TextureAsset(Texture texture, double timestamp, int size = 0)
	{
		this.Bundle = string.Empty;
		this.Texture = texture;
		this.Timestamp = timestamp;
		this.Size = size;
	}

	public TextureAsset(Texture texture, double timestamp, string bundleName, int size = 0)
	{
		this.Bundle = bundleName;
		this.Texture = texture;
		this.Timestamp = timestamp;
		this.Size = size;
	}

	public Texture Texture { get; set; }
}
