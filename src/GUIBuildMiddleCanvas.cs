/*
 * Holds inspector references to middle-canvas menu roots and campaign mission buttons; no logic.
 */
using UnityEngine;

public class GUIBuildMiddleCanvas : MonoBehaviour
{
	public RectTransform campaignMap;

	public RectTransform choosePlayerMenu;

	public RectTransform cardsCollectionMenu;

	[Header("Campaign")]
	public RectTransform campaignMissionButtons;
}
