/*
 * Asset that carries a GameObject; the constructor without a bundle name stores an empty Bundle,
 * and size defaults to 0.
 */
using UnityEngine;

public class GameObjectAsset : Asset
{
	public GameObjectAsset(GameObject sprite, double timestamp, int size = 0)
	{
		this.Bundle = string.Empty;
		this.GameObject = sprite;
		this.Timestamp = timestamp;
		this.Size = size;
	}

	public GameObjectAsset(GameObject sprite, double timestamp, string bundleName, int size = 0)
	{
		this.Bundle = bundleName;
		this.GameObject = sprite;
		this.Timestamp = timestamp;
		this.Size = size;
	}

	public GameObject GameObject { get; set; }
}
