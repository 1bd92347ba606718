/*
 * Controls one entity's floating bar, made of a health image and a level image. Awake gives each
 * image its own copy of its material, so shader property changes affect only this bar. The other
 * methods switch which image is visible and write progress, colours, a rarity-based texture offset
 * and hit-blink values into those materials.
 */
using Core.Enums;
using UIPro;
using UnityEngine;

public class GUIGameplayHealthBar : MonoBehaviour
{
	public ProImage healthBarImage;

	public ProImage levelImage;

	public DebugHealthbarText debugHealthbarText;

	public FollowTransformOnCanvas follower;

	private Color progressColor;

	private void Awake()
	{
		// Without these copies, setting a property would change the shared material, and every bar
		// using it would change too.
		healthBarImage.material = new Material(healthBarImage.material);
		levelImage.material = new Material(levelImage.material);
	}

	public void Hide()
	{
		healthBarImage.gameObject.SetActive(false);
		levelImage.gameObject.SetActive(false);
	}

	public void ShowOnlyLevel()
	{
		healthBarImage.gameObject.SetActive(false);
		levelImage.gameObject.SetActive(true);
	}

	public void ShowHealthBar()
	{
		healthBarImage.gameObject.SetActive(true);
		levelImage.gameObject.SetActive(false);
	}

	public void SetProgressColor(Color color)
	{
		healthBarImage.material.SetColor("_ProgressColor", color);
		// Stored so that SetBorderRarity can copy it into both materials as _RarityColor.
		// SetProgressColor must therefore be called first.
		progressColor = color;
	}

	public void SetProgressValue(float value)
	{
		healthBarImage.material.SetFloat("_Progress", value);
	}

	public void SetBorderSprite(Sprite borderSprite)
	{
		healthBarImage.material.SetTexture("_FrameTex", borderSprite.texture);
	}

	public void SetBorderRarity(Rarity rarity)
	{
		// The texture offset x is (rarity + 1 - 1) * 0.125 - 0.025. For example, a rarity value of
		// 2 gives slot 3 and an offset of 0.225.
		int slot = (int)(rarity + 1);
		healthBarImage.material.SetTextureOffset("_NumbersTex", new Vector2((slot - 1) * 0.125f - 0.025f, 0f));
		healthBarImage.material.SetColor("_RarityColor", progressColor);
		levelImage.material.SetTextureOffset("_NumbersTex", new Vector2((slot - 1) * 0.125f - 0.025f, 0f));
		levelImage.material.SetColor("_RarityColor", progressColor);
	}

	public void SetHitBlinkColor(Color? color)
	{
		// A null colour means white.
		healthBarImage.material.SetColor("_HitBlinkColor", (!color.HasValue) ? Color.white : color.Value);
	}

	public void SetHitBlinkPower(float power)
	{
		healthBarImage.material.SetFloat("_HitBlinkPower", power);
	}
}
