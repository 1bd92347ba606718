/*
 * Fills the chest slot children already placed under chestsContainer with the user's chests.
 * Initialize logs and returns on a null list, sets AreChestsAvailable, and rereads the slots from
 * the container's children. It stops with a log if there are fewer slots than chests. Otherwise it
 * shows and initializes a slot for each chest, and hides slots for null entries and all leftover
 * slots.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.InitData;
using Foundation.Databinding;
using UnityEngine;
using UnityEngine.UI;

public class GUIBuildChoosePlayerPlayerPanelRewardsController : ObservableBehaviour
{
	public Transform chestsContainer;
	private List<GUIBuildChoosePlayerPlayerPanelRewardsChest> chests = new List<GUIBuildChoosePlayerPlayerPanelRewardsChest>();

	public bool AreChestsAvailable
	{
		get { return areChestsAvailable; }
		set { areChestsAvailable = value;NotifyProperty("AreChestsAvailable", AreChestsAvailable); }
	}

	private bool areChestsAvailable;

	public void Initialize(List<UserChest> userChests, bool isBaseProtected)
	{
		if (userChests == null)
		{
			Debug.LogError("userChests list in GUIBuildChoosePlayerPlayerPanelRewardsController in Initialize() is null!", this);
			return;
		}
		AreChestsAvailable = userChests.Count > 0;

		if (chests.Count == 0)
			GetChests();

		// GetChests clears and rereads the children on every call, so the slot list always matches
		// the container's current children.
		GetChests();

		if (chests.Count < userChests.Count)
		{
			Debug.LogError(string.Format("There are not enough chests objects in chestsContainer in Rewards Panel!! UserChests: {0}, ContainerChests: {1}", userChests.Count, chests.Count), this);
			return;
		}

		// i is shared by both loops, so the hiding loop starts just after the last user chest.
		// With 2 chests and 4 slots, slots 2 and 3 are hidden.
		int i = 0;

		for (; i < userChests.Count; i++)
		{
			if (userChests[i] != null)
			{
				chests[i].gameObject.SetActive(true);
				chests[i].Initialize(userChests[i], isBaseProtected);
			}
			else
			{
				chests[i].gameObject.SetActive(false);
			}
		}

		for (; i < chests.Count; i++)
		{
			chests[i].gameObject.SetActive(false);
		}
	}

	private void Awake()
	{
		GetChests();
	}

	private void GetChests()
	{
		chests.Clear();
		for (int i = 0; i < chestsContainer.transform.childCount; i++)
		{
			chests.Add(chestsContainer.GetChild(i).GetComponent<GUIBuildChoosePlayerPlayerPanelRewardsChest>());
		}
	}
}
