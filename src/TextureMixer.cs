/*
 * Builds a new RGBA32 texture in which each channel is a weighted mix of one source texture's
 * channels, sampled bilinearly at the same UV so sources of other sizes are resampled. Output size
 * comes from textureR, or from textureG when R has no texture, so one of those two must be set; a
 * missing source adds zero.
 */
using UnityEngine;

public class TextureMixer : MonoBehaviour
{
	[System.Serializable]
	public class TextureToMix {
		public Texture2D texture;
		public Color takeColor;

		public TextureToMix() {
			// A clear weight makes this channel zero until a weight is chosen.
			takeColor = Color.clear;
		}
		public TextureToMix(Texture2D tex, Color takeColor) {
			this.takeColor = takeColor;
			this.texture = tex;
		}
	}

	public TextureToMix textureR;
	public TextureToMix textureG;
	public TextureToMix textureB;
	public TextureToMix textureA;

	[Multiline]
	public string outTextureName = "MixedTexture";

	public Texture2D MixTextures() {
		Texture2D res = textureR.texture != null ? new Texture2D(textureR.texture.width, textureR.texture.height, TextureFormat.RGBA32, false) : new Texture2D(textureG.texture.width, textureG.texture.height, TextureFormat.RGBA32, false);
		res.name = outTextureName;

		Color clearColor = new Color(0, 0, 0, 0);

		for(int w = 0; w < res.width; w++) {
			float u = w/(float)res.width;
			for(int h = 0; h < res.height; h++) {
				float v = h/(float)res.height;
				Color pixel = clearColor;
				Color pixelR = textureR.texture != null ? textureR.texture.GetPixelBilinear(u,v) : clearColor;
				Color pixelG = textureG.texture != null ? textureG.texture.GetPixelBilinear(u,v) : clearColor;
				Color pixelB = textureB.texture != null ? textureB.texture.GetPixelBilinear(u,v) : clearColor;
				Color pixelA = textureA.texture != null ? textureA.texture.GetPixelBilinear(u,v) : clearColor;
				pixel.r = GetPixelVal(pixelR, textureR.takeColor);
				pixel.g = GetPixelVal(pixelG, textureG.takeColor);
				pixel.b = GetPixelVal(pixelB, textureB.takeColor);
				pixel.a = GetPixelVal(pixelA, textureA.takeColor);

				res.SetPixel(w, h, pixel);
			}
		}

		res.Apply();

		return res;
	}

	/// <summary>
	/// Dot product of the sample and the weights: a takeColor of (0,0,0,1) copies alpha, and
	/// (0.5,0.5,0,0) averages red and green.
	/// </summary>
	private float GetPixelVal(Color c, Color takeColor) {
		return c.r*takeColor.r+c.g*takeColor.g+c.b*takeColor.b+c.a*takeColor.a;
	}
}
