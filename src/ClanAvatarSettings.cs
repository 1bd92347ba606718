/*
 * Holds the seven index choices of a clan avatar: three graphic indexes and four color indexes.
 * The seven-argument constructor stores the given values and then clamps only the color indexes
 * against the AvatarColors list from InitDataManager. The parameterless constructor sets fixed
 * defaults without that check. The property setters also write values unchecked.
 */
using Core.InitData;
using UnityEngine;

public class ClanAvatarSettings
{
	private int bannerGraphicIndex;
	private int patternGraphicIndex;
	private int sigilGraphicIndex;
	private int borderColorIndex;
	private int patternColor1Index;
	private int patternColor2Index;
	private int sigilColorIndex;

	public ClanAvatarSettings(int bannerGraphicIndex, int patternGraphicIndex, int sigilGraphicIndex, int borderColorIndex, int patternColorIndex, int pattern2ColorIndex, int sigilColorIndex)
	{
		this.bannerGraphicIndex = bannerGraphicIndex;
		this.patternGraphicIndex = patternGraphicIndex;
		this.sigilGraphicIndex = sigilGraphicIndex;
		this.borderColorIndex = borderColorIndex;
		this.patternColor1Index = patternColorIndex;
		this.patternColor2Index = pattern2ColorIndex;
		this.sigilColorIndex = sigilColorIndex;

		// Runs after all fields are assigned, and it needs InitDataManager.instance to be loaded.
		// The graphic indexes are stored as given.
		ValidateColorIndexes();
	}

	/// <summary>
	/// These defaults are not checked against the color list, so they assume it has at least five
	/// entries.
	/// </summary>
	public ClanAvatarSettings()
	{
		this.bannerGraphicIndex = 1;
		this.patternGraphicIndex = 1;
		this.sigilGraphicIndex = 1;
		this.borderColorIndex = 3;
		this.patternColor1Index = 1;
		this.patternColor2Index = 4;
		this.sigilColorIndex = 1;
	}

	public int BannerGraphicIndex
	{
		get { return bannerGraphicIndex; }
		set { bannerGraphicIndex = value; }
	}

	public int PatternGraphicIndex
	{
		get { return patternGraphicIndex; }
		set { patternGraphicIndex = value; }
	}

	public int SigilGraphicIndex
	{
		get { return sigilGraphicIndex; }
		set { sigilGraphicIndex = value; }
	}

	public int BorderColorIndex
	{
		get { return borderColorIndex; }
		set { borderColorIndex = value; }
	}

	public int PatternColor1Index
	{
		get { return patternColor1Index; }
		set { patternColor1Index = value; }
	}

	public int PatternColor2Index
	{
		get { return patternColor2Index; }
		set { patternColor2Index = value; }
	}

	public int SigilColorIndex
	{
		get { return sigilColorIndex; }
		set { sigilColorIndex = value; }
	}

	private void ValidateColorIndexes()
	{
		var colors = InitDataManager.instance.AvatarColors;

		// Any color index equal to or beyond colors.Count falls back to 0. For example, with 5
		// colors, index 7 becomes 0 and index 4 is kept.
		borderColorIndex = (borderColorIndex < colors.Count ? borderColorIndex : 0);
		patternColor1Index = (patternColor1Index < colors.Count ? patternColor1Index : 0);
		patternColor2Index = (patternColor2Index < colors.Count ? patternColor2Index : 0);
		sigilColorIndex = (sigilColorIndex < colors.Count ? sigilColorIndex : 0);
	}
}
