/*
 * Dictionary key that pairs an optional asset name with an AssetType; two keys are equal only when
 * both fields match.
 */
using System;

public class AssetKey
{
	public AssetKey(AssetType type)
	{
		this.Type = type;
	}

	public AssetKey(string name, AssetType type)
	{
		this.Name = name;
		this.Type = type;
	}

	public string Name { get; set; }

	public AssetType Type { get; set; }

	public override int GetHashCode()
	{
		// A null Name hashes as 0, so keys built from a type alone hash by Type only.
		return (this.Name == null ? 0 : this.Name.GetHashCode()) ^ this.Type.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		AssetKey assetKey = obj as AssetKey;
		return assetKey != null && this.Name == assetKey.Name && this.Type == assetKey.Type;
	}

	public override string ToString()
	{
		return string.Format("[Name: {0}, Type:{1}]", this.Name, this.Type);
	}
}
