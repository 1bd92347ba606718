using Core.InitData;
using Foundation.Databinding;
using UnityEngine;

/// <summary>
/// A mission button on the campaign map: its number, the stars won in it and whether it can be
/// played yet. Selecting it opens the mission window of the campaign menu.
/// </summary>
public class GUIBuildCampaignMission : ObservableBehaviour
{
	[HideInInspector]
	public CampaignInitData initData;

	private RectTransform rectTransform;
	private int missionLevel;
	private string missionNumber;
	private int stars;
	private bool isAvailable;

	public RectTransform RectTransform
	{
		get
		{
			if (rectTransform == null)
			{
				rectTransform = GetComponent<RectTransform>();
			}
			return rectTransform;
		}
	}

	/// <summary>
	/// The mission's number on the map (1 for the first).
	/// </summary>
	public int MissionLevel
	{
		get { return missionLevel; }
		set { missionLevel = value; }
	}

	public string MissionNumber
	{
		get { return missionNumber; }
		set
		{
			missionNumber = value;
			NotifyProperty("MissionNumber", MissionNumber);
		}
	}

	public int Stars
	{
		get { return stars; }
		set
		{
			stars = value;
			NotifyProperty("Stars", Stars);
		}
	}

	public bool IsAvailable
	{
		get { return isAvailable; }
		private set
		{
			isAvailable = value;
			NotifyProperty("IsAvailable", IsAvailable);
		}
	}

	public void SetAvailability(bool isAvailable)
	{
		IsAvailable = isAvailable;
	}

	/// <summary>
	/// Opens this mission in the campaign menu's mission window.
	/// </summary>
	public void Select()
	{
		if (Singleton<GUIBuild>.instance != null && Singleton<GUIBuild>.instance.Campaign != null)
		{
			Singleton<GUIBuild>.instance.Campaign.SelectMission(this);
		}
	}

	/// <summary>
	/// Button click.
	/// </summary>
	public void OnClick()
	{
		Select();
	}
}
