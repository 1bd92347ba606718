/*
 * Sets up the player's arena map. RefreshMap gives each arena view its name and trophy range,
 * finds the highest arena the local user has reached, slides the map so that arena lines up with
 * the focus target and sets the scroll limits from the result. StartCloudsAnimations starts each
 * cloud animator at a random point.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UIPro;
using UnityEngine;

public class GUIBuildChoosePlayerMapController : MonoBehaviour
{
	public ProImage mapImage;
	
	public List<GUIBuildChoosePlayerArenaController> arenasControllers;
	
	public List<Animator> cloudsAnimators;
	
	/// <summary>
	/// 1-based after RefreshMap, because arena index i gives level i+1. It is -1 before the first
	/// refresh.
	/// </summary>
	private int selectedArenaLevel = -1;
	public int SelectedArenaLevel
	{
		get {return this.selectedArenaLevel;}
	}
	
	public Transform focusedArenaTarget;
	
	public UICamScroll2 camScroll;
	
	private Vector2 startingAnchoredPosition;
	
	// tweakable variables
	private float hardUpperBorderMultiplier;
	private const string cloudAnimationName = "Cloud_idle";
	private const float animationLength = 10f;
	private const float leftBorderBouncinessOffset = -300f;

	#region API methods
	public void RefreshMap()
	{
		var arenasData = PersistentSingleton<Core.InitData.InitDataManager>.instance.Arenas;
		int trophies = User.LocalUser.Trophies;
		GUIBuildChoosePlayerArenaController currentArena = null;
		
		// Starts at the first arena, so currentArena is never null after this line.
		this.selectedArenaLevel = 0;
		currentArena = this.arenasControllers[selectedArenaLevel];
		for(int i = 0; i < this.arenasControllers.Count; ++i)
		{
			// Arena i spans from its own minimum to the next arena's minimum. The first arena gets
			// a very negative minimum so it always shows as reached, and the last arena has no
			// upper limit. The name key is "ARENA_" plus the 1-based index.
			this.arenasControllers[i].UpdateInfo(Foundation.LocalizationService.Instance.Get("ARENA_" + (i+1)), i > 0 ? arenasData[i].minTrophies: -100000000, i<this.arenasControllers.Count-1 && arenasData[i+1] != null ? arenasData[i+1].minTrophies : int.MaxValue);
			// The last arena whose minimum is reached wins. With minimums 0, 400 and 800 and 500
			// trophies, the level is 2 and index 1 is focused.
			if (trophies >= arenasData[i].minTrophies)
			{
				currentArena = this.arenasControllers[i];
				this.selectedArenaLevel = i+1;
			}
		}
		
		// Puts the map back at the position saved by the previous refresh, which is zero before
		// the first one. Offsets from earlier refreshes therefore do not add up.
		this.mapImage.rectTransform.anchoredPosition = this.startingAnchoredPosition;
		
		if (currentArena != null)
		{
			// 16:9 divided by the screen aspect: 1.0 at 1920x1080 and about 1.33 at 4:3.
			this.hardUpperBorderMultiplier = 1.7777778f / (Screen.width/(float)Screen.height);
			this.startingAnchoredPosition = this.mapImage.rectTransform.anchoredPosition;
			var arenaDifference = currentArena.arenaImage.rectTransform.position - this.focusedArenaTarget.position;
			
			// Only x moves. The shift is the world-space gap between the arena image and the focus
			// target, so that arena lands on the target.
			this.mapImage.rectTransform.anchoredPosition = new Vector2(startingAnchoredPosition.x - arenaDifference.x, this.mapImage.rectTransform.anchoredPosition.y);
			
			this.camScroll.softLowerBorder = 0;
			this.camScroll.softUpperBorder = 0;
			this.camScroll.hardLowerBorder = this.mapImage.rectTransform.anchoredPosition.x + leftBorderBouncinessOffset;
			this.camScroll.hardUpperBorder = (this.mapImage.rectTransform.sizeDelta.x + this.mapImage.rectTransform.anchoredPosition.x + leftBorderBouncinessOffset) / this.hardUpperBorderMultiplier;
		}
		else
		{
			Debug.LogError("Area not found");
		}
	}
	
	public void StartCloudsAnimations()
	{
		for(int i = 0; i < this.cloudsAnimators.Count; i++)
		{ 
			// The random start keeps the clouds from animating in step.
			this.cloudsAnimators[i].Play(cloudAnimationName, 0, UnityEngine.Random.Range(0f, animationLength));
		}
	}
	#endregion
}
