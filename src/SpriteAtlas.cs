using UnityEngine;

/// <summary>
/// Component that holds a set of sprites and hands them out by name (GUICommon and the evolve
/// effect look it up with GetComponent).
/// </summary>
public class SpriteAtlas : MonoBehaviour
{
	public Sprite[] sprites = new Sprite[0];

	/// <summary>
	/// The sprite with that name, or null when the atlas has none.
	/// </summary>
	public Sprite GetSprite(string name)
	{
		if (sprites == null)
		{
			return null;
		}
		foreach (Sprite sprite in sprites)
		{
			if (sprite != null && sprite.name == name)
			{
				return sprite;
			}
		}
		return null;
	}
}
