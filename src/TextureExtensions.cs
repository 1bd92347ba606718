/*
 * Reads the width of a texture, or of a named material texture, to prompt its GPU load; a null
 * texture is skipped.
 */
using UnityEngine;

public static class TextureExtensions {
	public static void LoadIntoGPU(this Texture tex) {
		if(tex != null) {
			int w = tex.width; // to be init in GPU
		}
	}
	
	public static void LoadTextureIntoGPU(this Material mat, string paramName) {
		Texture tex = mat.GetTexture(paramName);
		LoadIntoGPU(tex);
	}
}
