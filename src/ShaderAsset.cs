/*
 * Asset that carries a Shader; without a bundle name Bundle is empty, and size defaults to 0.
 */
using UnityEngine;

public class ShaderAsset : Asset
{
	public ShaderAsset(Shader shader, double timestamp, int size = 0)
	{
		this.Bundle = string.Empty;
		this.Shader = shader;
		this.Timestamp = timestamp;
		this.Size = size;
	}

	public ShaderAsset(Shader shader, double timestamp, string bundleName, int size = 0)
	{
		this.Bundle = bundleName;
		this.Shader = shader;
		this.Timestamp = timestamp;
		this.Size = size;
	}

	public Shader Shader { get; set; }
}
