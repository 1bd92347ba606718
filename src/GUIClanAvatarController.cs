using Core.Enums;
using Core.InitData;
using Foundation;
using UIPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Draws a clan badge on a per-instance material: atlas cells for banner, pattern and sigil, and
/// palette colours for four tint slots.
/// </summary>
public class GUIClanAvatarController : GUIViewModel
{
    // Clan's avatar image.
    public ProImage avatarImage = null;

    // Custom clan avatar settings.
    private ClanAvatarSettings settings = null;
    public ClanAvatarSettings Settings { get { return settings;  } }

    // Texture consts
    private const float texturesPerColumn = 8.0f;
    private const float texturesPerRow = 8.0f;

    #region Methods

    protected override void Awake()
    {
        base.Awake();

        // Create new copy of material.
        avatarImage.material = new Material(avatarImage.material);

        // Initialize custom set of avatar settings.
        settings = new ClanAvatarSettings();
    }

    public override void Prepare(GUIDataModel dataModel)
    {
        base.Prepare(dataModel);
    }

    public void SetBannerIndex(int index)
    {
        settings.BannerGraphicIndex = index;
        SetBannerUVs();
    }

    public void SetPatternIndex(int index)
    {
        settings.PatternGraphicIndex = index;
        SetPatternUVs();
    }

    public void SetSigilIndex(int index)
    {
        settings.SigilGraphicIndex = index;
        SetSigilUVs();
    }

    public void SetBorderColorIndex(int index)
    {
        settings.BorderColorIndex = index;
        SetBorderColor();
    }

    public void SetPatternColor1Index(int index)
    {
        settings.PatternColor1Index = index;
        SetPattern1Color();
    }

    public void SetPatternColor2Index(int index)
    {
        settings.PatternColor2Index = index;
        SetPattern2Color();
    }

    public void SetSigilColorIndex(int index)
    {
        settings.SigilColorIndex = index;
        SetSigilColor();
    }

    /// <summary>
    /// Changes whole color set on the avatar.
    /// </summary>
    /// <param name="bannerIndex">Index of banner to be set.</param>
    /// <param name="patternIndex">Index of pattern to be set.</param>
    /// <param name="sigilIndex">Index of sigil to be set.</param>
    /// <param name="borderColorIndex">Index of border color in color list to be set.</param>
    /// <param name="patternColor1Index">Index of pattern color 1 in color list to be set.</param>
    /// <param name="patternColor2Index">Index of pattern color 2 in color list to be set.</param>
    /// <param name="sigilColorIndex">Index of sigil color in color list to be set.</param>
    public void SetAvatarValues(int bannerIndex, int patternIndex, int sigilIndex, int borderColorIndex, int patternColor1Index, int patternColor2Index, int sigilColorIndex)
    {
        SetBannerIndex(bannerIndex);
        SetPatternIndex(patternIndex);
        SetSigilIndex(sigilIndex);
        SetBorderColorIndex(borderColorIndex);
        SetPatternColor1Index(patternColor1Index);
        SetPatternColor2Index(patternColor2Index);
        SetSigilColorIndex(sigilColorIndex);
    }

    /// <summary>
    /// Changes whole color set on the avatar from a clan avatar settings directly.
    /// </summary>
    /// <param name="clanAvatarSettings">Clan avatar settings object.</param>
    public void SetAvatarValues(ClanAvatarSettings clanAvatarSettings)
    {
        SetBannerIndex(clanAvatarSettings.BannerGraphicIndex);
        SetPatternIndex(clanAvatarSettings.PatternGraphicIndex);
        SetSigilIndex(clanAvatarSettings.SigilGraphicIndex);
        SetBorderColorIndex(clanAvatarSettings.BorderColorIndex);
        SetPatternColor1Index(clanAvatarSettings.PatternColor1Index);
        SetPatternColor2Index(clanAvatarSettings.PatternColor2Index);
        SetSigilColorIndex(clanAvatarSettings.SigilColorIndex);
    }

    /// <summary>
    /// Sets clan avatar indexes with ones that are empty (not not-null).
    /// </summary>
    public void SetClearValues()
    {
        SetBannerIndex(0);
        SetPatternIndex(0);
        SetSigilIndex(0);
        SetBorderColorIndex(3);
        SetPatternColor1Index(1);
        SetPatternColor2Index(4);
        SetSigilColorIndex(1);
    }

    /// <summary>
    /// Sets clan avatar indexes with its default values.
    /// </summary>
    public void SetDefaultValues()
    {
        SetBannerIndex(1);
        SetPatternIndex(1);
        SetSigilIndex(1);
        SetBorderColorIndex(3);
        SetPatternColor1Index(1);
        SetPatternColor2Index(4);
        SetSigilColorIndex(1);
    }

    public void SetRandomValues()
    {
        // Colour indices span the whole palette; graphic indices use Random.Range with an
        // exclusive upper bound, so banners 1 to 3, patterns 1 to 4 and sigils 1 to 13.
        int customColorListSize = PersistentSingleton<InitDataManager>.instance.AvatarColors.Count;

        SetBannerIndex(UnityEngine.Random.Range(1, 4));
        SetPatternIndex(UnityEngine.Random.Range(1, 5));
        SetSigilIndex(UnityEngine.Random.Range(1, 14));
        SetBorderColorIndex(UnityEngine.Random.Range(0, customColorListSize));
        SetPatternColor1Index(UnityEngine.Random.Range(0, customColorListSize));
        SetPatternColor2Index(UnityEngine.Random.Range(0, customColorListSize));
        SetSigilColorIndex(UnityEngine.Random.Range(0, customColorListSize));
    }

    public void SetShowOnlyPattern(bool value)
    {
        if (value)
        {
            avatarImage.material.EnableKeyword("_SHOW_ONLY_PATTERN");
        }
        else
        {
            avatarImage.material.DisableKeyword("_SHOW_ONLY_PATTERN");
        }
    }

    #endregion

    #region Avatar Settings Setters

    private void SetBannerUVs()
    {
        // Calculate UV apothemes
        int xPos = (int)(settings.BannerGraphicIndex % texturesPerColumn);
        int yPos = (int)(settings.BannerGraphicIndex / texturesPerRow);

        // Calculate min Xs and min Ys
        float minPosX = xPos / texturesPerColumn;
        float minPosY = 1f - (yPos / texturesPerRow);

        // Calculate max Xs and max Ys
        float maxPosX = (xPos + 1f) / texturesPerColumn;
        // Max Y is below min Y because rows count downward from the top edge of the texture.
        float maxPosY = 1f - ((yPos + 1f) / texturesPerRow);

        // Set it on material
        avatarImage.material.SetFloat("_BannerMinXUV", minPosX);
        avatarImage.material.SetFloat("_BannerMaxXUV", maxPosX);
        avatarImage.material.SetFloat("_BannerMinYUV", minPosY);
        avatarImage.material.SetFloat("_BannerMaxYUV", maxPosY);
    }

    private void SetPatternUVs()
    {
        // Calculate UV apothemes
        int xPos = (int)(settings.PatternGraphicIndex % texturesPerColumn);
        int yPos = (int)(settings.PatternGraphicIndex / texturesPerRow);

        // Calculate min Xs and min Ys
        float minPosX = xPos / texturesPerColumn;
        float minPosY = 1f - (yPos / texturesPerRow);

        // Calculate max Xs and max Ys
        float maxPosX = (xPos + 1f) / texturesPerColumn;
        float maxPosY = 1f - ((yPos + 1f) / texturesPerRow);

        // Set it on material
        avatarImage.material.SetFloat("_PatternMinXUV", minPosX);
        avatarImage.material.SetFloat("_PatternMaxXUV", maxPosX);
        avatarImage.material.SetFloat("_PatternMinYUV", minPosY);
        avatarImage.material.SetFloat("_PatternMaxYUV", maxPosY);
    }

    private void SetSigilUVs()
    {
        int xPos = (int)(settings.SigilGraphicIndex % texturesPerColumn);
        int yPos = (int)(settings.SigilGraphicIndex / texturesPerRow);
        float minPosX = xPos / texturesPerColumn;
        float minPosY = 1f - (yPos / texturesPerRow);

        float maxPosX = (xPos + 1f) / texturesPerColumn;
        float maxPosY = 1f - ((yPos + 1f) / texturesPerRow);
        avatarImage.material.SetFloat("_SigilMinXUV", minPosX);
        avatarImage.material.SetFloat("_SigilMaxXUV", maxPosX);
        avatarImage.material.SetFloat("_SigilMinYUV", minPosY);
        avatarImage.material.SetFloat("_SigilMaxYUV", maxPosY);
    }

    private void SetBorderColor()
    {
        // Get color from colors array and convert it.
        avatarImage.material.SetColor("_Color1",
            PersistentSingleton<InitDataManager>.instance.AvatarColors[settings.BorderColorIndex].FromHexToColor());
    }

    private void SetPattern1Color()
    {
        // Get color from colors array and convert it.
        avatarImage.material.SetColor("_Color2",
            PersistentSingleton<InitDataManager>.instance.AvatarColors[settings.PatternColor1Index].FromHexToColor());
    }

    private void SetPattern2Color()
    {
        // Get color from colors array and convert it.
        avatarImage.material.SetColor("_Color3",
            PersistentSingleton<InitDataManager>.instance.AvatarColors[settings.PatternColor2Index].FromHexToColor());
    }

    private void SetSigilColor()
    {
        // Get color from colors array and convert it.
        avatarImage.material.SetColor("_Color4",
            PersistentSingleton<InitDataManager>.instance.AvatarColors[settings.SigilColorIndex].FromHexToColor());
    }

    #endregion
}
