/*
 * Places campaign mission buttons over one map segment. Each segment has a fixed array of anchor
 * slots, and AddMission maps a mission index onto a slot by modulo. A button is created once per
 * slot under the shared campaign map, and each call then rewrites its level, number, data,
 * availability and stars. Component getters cache their lookups, and Initialize resets the path
 * shader progress to 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GUIBuildCampaignMapPart : MonoBehaviour
{
	[System.Serializable]
	public class MissionButtonData
	{
	    public RectTransform buttonContainer;
		public float buttonProgress;
		[HideInInspector]
		public GUIBuildCampaignMission button;
	}

	public MissionButtonData[] missionButtonDatas;
	public MeshRenderer pathRenderer;
	public GUIBuildCampaignMission missionButtonPrefab;
	private RectTransform rectTransform;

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

	private LayoutElement layoutElement;
    public LayoutElement LayoutElement
    {
		get
		{
			if (layoutElement == null)
			{
				layoutElement = GetComponent<LayoutElement>();
			}
			return layoutElement;
		}
	}


	public void Initialize()
	{
		SetPathProgress(0);
	}

	public void AddMission(Core.InitData.CampaignInitData initData, GUIBuildCampaignMission missionButtonPrefab, int missionNb, int missionIndex, int stars, bool enabled)
	{
		StartCoroutine(AddMissionCor(initData, missionButtonPrefab, missionNb, missionIndex, stars, enabled));
	}

	IEnumerator AddMissionCor( Core.InitData.CampaignInitData initData, GUIBuildCampaignMission missionButtonPrefab, int missionNb, int missionIndex, int stars, bool enabled)
	{
		// Slots wrap by modulo: with 5 slots, mission index 7 uses slot 2, overwriting whatever
		// that slot's button showed before.
		MissionButtonData buttonData = missionButtonDatas[missionIndex % missionButtonDatas.Length];

		if (buttonData.button == null)
		{
			GUIBuildCampaignMission missionButton = Instantiate(missionButtonPrefab);
			buttonData.button = missionButton;
			buttonData.button.RectTransform.SetParent(Singleton<GUIBuild>.instance.middleOfMidAndFrontCanvas.campaignMap);
			missionButton.RectTransform.localScale = Vector3.one;

			// On a slot's first use, the fields below are set only after this wait. Another call
			// for the same slot in that frame finds the button already present and writes at once,
			// and is then overwritten when this coroutine resumes.
			yield return new WaitForEndOfFrame();

			// The button copies its anchor's world position, moved 15 units toward negative z.
			buttonData.button.RectTransform.position = buttonData.buttonContainer.position + new Vector3(0, 0, -15);
		}
		
		buttonData.button.MissionLevel = missionNb;
		buttonData.button.MissionNumber = missionNb.ToString();
		buttonData.button.initData = initData;
		buttonData.button.SetAvailability(enabled);
		buttonData.button.Stars = stars;
	}

	void SetPathProgress(float progress)
	{
		// A segment without a path renderer skips this; reading material gives this renderer its
		// own instance.
		if (pathRenderer != null)
		{
            pathRenderer.material.SetFloat("_Progress", progress);
        }
	}

	void OnDrawGizmosSelected()
	{
        Gizmos.color = Color.yellow;
        for (int i = 0; i < missionButtonDatas.Length; ++i)
		{
		    // Draws a 10-unit wire sphere at each anchor, offset by -1 on z, so the slots can be
		    // seen in the editor.
		    Gizmos.DrawWireSphere(missionButtonDatas[i].buttonContainer.position + Vector3.forward * (-1), 10);
		}
	}
}
