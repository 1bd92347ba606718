using System.Collections.Generic;
using Core.Enums;
using Foundation;
using Foundation.Databinding;
using UnityEngine;

/// <summary>
/// The card widget: card art (a material from MaterialsManager, by package name), rarity border
/// with mana cost, name, optional custom background and experience bar. Each part can be hidden;
/// art and border can be greyed. The views bind to the properties; nothing draws here.
/// </summary>
public class GUICardBase : ObservableBehaviour
{
	/// <summary>
	/// The experience bar object; its GUICardBaseExpProgressBar holds the bar's state.
	/// </summary>
	public GameObject expProgresBar;

	private readonly GUICardBorder border = new GUICardBorder();
	private readonly HashSet<string> imageKeywords = new HashSet<string>();
	private readonly HashSet<string> borderKeywords = new HashSet<string>();

	private GUICardBaseExpProgressBar expProgressBarModel;
	private string imageName;
	private bool isImageGrayscaleOn;
	private string cardName;
	private Material cardImageMaterial;
	private Material cardBorderMaterial;
	private Sprite customBgImage;
	private bool isCardImageVisible = true;
	private bool isBorderVisible = true;
	private bool isManaVisible = true;
	private bool isNameVisible = true;
	private bool isCustomBgVisible;

	public int ManaCost
	{
		get { return border.ManaCost; }
	}

	public string CardName
	{
		get { return cardName; }
		private set
		{
			cardName = value;
			NotifyProperty("CardName", CardName);
		}
	}

	public Material CardImageMaterial
	{
		get { return cardImageMaterial; }
		private set
		{
			cardImageMaterial = value;
			NotifyProperty("CardImageMaterial", CardImageMaterial);
		}
	}

	public Material CardBorderMaterial
	{
		get { return cardBorderMaterial; }
		private set
		{
			cardBorderMaterial = value;
			NotifyProperty("CardBorderMaterial", CardBorderMaterial);
		}
	}

	public Sprite CustomBgImage
	{
		get { return customBgImage; }
		private set
		{
			customBgImage = value;
			NotifyProperty("CustomBgImage", CustomBgImage);
		}
	}

	public bool IsCustomBgVisible
	{
		get { return isCustomBgVisible; }
		private set
		{
			isCustomBgVisible = value;
			NotifyProperty("IsCustomBgVisible", IsCustomBgVisible);
		}
	}

	public bool IsCardImageVisible
	{
		get { return isCardImageVisible; }
		private set
		{
			isCardImageVisible = value;
			NotifyProperty("IsCardImageVisible", IsCardImageVisible);
		}
	}

	public bool IsBorderVisible
	{
		get { return isBorderVisible; }
		private set
		{
			isBorderVisible = value;
			NotifyProperty("IsBorderVisible", IsBorderVisible);
		}
	}

	public bool IsManaVisible
	{
		get { return isManaVisible; }
		private set
		{
			isManaVisible = value;
			NotifyProperty("IsManaVisible", IsManaVisible);
		}
	}

	public bool IsNameVisible
	{
		get { return isNameVisible; }
		private set
		{
			isNameVisible = value;
			NotifyProperty("IsNameVisible", IsNameVisible);
		}
	}

	private GUICardBaseExpProgressBar ExpProgressBar
	{
		get
		{
			if (expProgressBarModel == null && expProgresBar != null)
			{
				expProgressBarModel = expProgresBar.GetComponentInChildren<GUICardBaseExpProgressBar>(true);
			}
			return expProgressBarModel;
		}
	}

	/// <summary>
	/// Shows the card: its art, border of its rarity with its mana cost, and name. With
	/// resetVisibilities every part is made visible again; without, the parts keep what the owner
	/// set on them.
	/// </summary>
	public void UpdateWithGameCard(GameCard gameCard, bool isGrayscaleOn = false, bool resetVisibilities = true)
	{
		if (gameCard == null)
		{
			return;
		}

		int manaCost = 0;
		GUIStatistic mana = gameCard.GetStatistic(CardStatisticType.Mana);
		if (mana != null && mana.available)
		{
			manaCost = mana.GetValue<int>();
		}
		border.ChangeCardBorderElements(gameCard.rarity, manaCost);

		CardName = LocalizationService.Instance.Get(Card.AnyToLocalizationKey(gameCard.codeName));

		isImageGrayscaleOn = isGrayscaleOn;
		border.ToggleGrayscale(isGrayscaleOn);
		SetImageMaterial(gameCard.PackageName);

		if (resetVisibilities)
		{
			SetCardImageVisiblity(true);
			SetBorderVisiblity(true);
			SetManaVisiblity(true);
			SetNameVisibility(true);
			SetExpProgressVisibility(true);
		}
	}

	/// <summary>
	/// Uses the art of that package (greyed or not, as the card is now); null shows no art.
	/// </summary>
	public void SetImageMaterial(string materialName)
	{
		imageName = materialName;
		ApplyImageMaterial();
	}

	/// <summary>
	/// Greys the card or gives it its colours back: the border, the art, or both.
	/// </summary>
	public void ToggleGrayscale(bool isOn, bool toggleBorder = true, bool toggleImage = true)
	{
		if (toggleBorder)
		{
			border.ToggleGrayscale(isOn);
		}
		if (toggleImage && isImageGrayscaleOn != isOn)
		{
			isImageGrayscaleOn = isOn;
			ApplyImageMaterial();
		}
	}

	public void ChangeCardBorderElements(Rarity rarity)
	{
		border.ChangeCardBorderElements(rarity, border.ManaCost);
	}

	public void EnableCardImageMaterialKeyword(string keyword)
	{
		if (imageKeywords.Add(keyword))
		{
			ApplyImageMaterial();
		}
	}

	public void DisableCardImageMaterialKeyword(string keyword)
	{
		if (imageKeywords.Remove(keyword))
		{
			ApplyImageMaterial();
		}
	}

	public void EnableCardBorderMaterialKeyword(string keyword)
	{
		if (!borderKeywords.Add(keyword))
		{
			return;
		}

		// The border gets its own copy of the shared border material, so the keyword touches this
		// card only.
		if (CardBorderMaterial == null)
		{
			MaterialsManager materials = PersistentSingleton<MaterialsManager>.instance;
			if (materials == null || materials.cardBorderMaterial == null)
			{
				return;
			}
			CardBorderMaterial = new Material(materials.cardBorderMaterial);
		}
		CardBorderMaterial.EnableKeyword(keyword);
		NotifyProperty("CardBorderMaterial", CardBorderMaterial);
	}

	public void SetCustomBgImage(Sprite sprite)
	{
		CustomBgImage = sprite;
		IsCustomBgVisible = sprite != null;
	}

	public void SetCardImageVisiblity(bool isVisible)
	{
		IsCardImageVisible = isVisible;
	}

	public void SetBorderVisiblity(bool isVisible)
	{
		IsBorderVisible = isVisible;
	}

	public void SetManaVisiblity(bool isVisible)
	{
		IsManaVisible = isVisible;
	}

	public void SetNameVisibility(bool isVisible)
	{
		IsNameVisible = isVisible;
	}

	public void SetExpProgressVisibility(bool isVisible)
	{
		if (expProgresBar != null)
		{
			expProgresBar.SetActive(isVisible);
		}
	}

	/// <summary>
	/// Fills the bar to experience / required and writes "experience/required".
	/// </summary>
	public void SetExpProgress(double experience, double required)
	{
		SetExpProgressProgress(required > 0 ? (float)(experience / required) : 1f);
		SetExpProgressText(GameMath.ExperienceDisplayed((float)experience) + "/" + GameMath.ExperienceDisplayed((float)required));
	}

	public void SetExpProgressProgress(float progress)
	{
		if (ExpProgressBar != null)
		{
			ExpProgressBar.SetProgressProgress(progress);
		}
	}

	public void SetExpProgressText(string text)
	{
		if (ExpProgressBar != null)
		{
			ExpProgressBar.SetProgressText(text);
		}
	}

	private void ApplyImageMaterial()
	{
		if (string.IsNullOrEmpty(imageName) || PersistentSingleton<MaterialsManager>.instance == null)
		{
			CardImageMaterial = null;
			return;
		}

		Material shared = PersistentSingleton<MaterialsManager>.instance.GetCardGrayScaleMaterial(imageName, isImageGrayscaleOn);
		if (shared == null || imageKeywords.Count == 0)
		{
			CardImageMaterial = shared;
			return;
		}

		// Keywords go on a copy, so the shared material of the package stays as it is.
		var own = new Material(shared);
		foreach (string keyword in imageKeywords)
		{
			own.EnableKeyword(keyword);
		}
		CardImageMaterial = own;
	}
}
