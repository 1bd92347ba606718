/*
 * Builds and maintains the chest display of a base: a fixed list of slots set in the inspector,
 * plus chest and worker views spawned from pooled prefabs. There are three ways to set it up, and
 * each first clears the registered callbacks: InitLive for a user's base, InitDummy from a
 * MainBaseInfo snapshot, and InitCampagin for a campaign level's single chest. Spawned chest views
 * are kept in Chests and placed on slots by index. UpdateChestDaisRay toggles each slot's
 * placeholder and ray to match whether a chest sits there. On the local user's own base a
 * coroutine polls every half second to remove opened chests and finish unlocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Utilities.ReplaySystem2.Structures;
using UnityEngine;

public class UserChestBaseView : MonoBehaviour
{
	public List<UserChestSlot> ChestSlots
	{
		get
		{
			return this.chestSlots;
		}
	}

	public UserChestView FakeCampainChestView
	{
		get
		{
			return this.fakeCampainChestView;
		}
	}

	public List<UserChestView> Chests { get; private set; }

	public List<UserChestWorkerView> Workers { get; private set; }

	/// <summary>
	/// True for campaign and dummy bases, and for live bases whose owner is null or is not the
	/// local user. It decides the slot ray state and whether the polling coroutine starts.
	/// </summary>
	public bool IsEnemyBase { get; private set; }

	public bool IsBaseProtected { get; private set; }

	/// <summary>
	/// True whenever no owner is set, which holds after InitDummy and also after InitLive with a
	/// null owner.
	/// </summary>
	public bool IsDummy
	{
		get
		{
			return this.owner == null;
		}
	}

	public bool IsUserProtected
	{
		get
		{
			if (this.owner == null)
			{
				return false;
			}
			// Protected only while the protect-till time is strictly in the future, and a null
			// time counts as unprotected. Example: protected till 12:00:10 with the current time
			// 12:00:00 leaves 10 seconds, so the result is true.
			DateTime? protectedTillTime = this.owner.GetProtectedTillTime();
			return protectedTillTime != null && (protectedTillTime.Value.Subtract(TimeManager.CurrentUTCTime).TotalSeconds > 0.0);
		}
	}

	/// <summary>
	/// Lazily creates a root-level GameObject that SetUpDaisCollider parents the slot colliders
	/// under. OnDestroy destroys it through this getter, so one is created at that point if none
	/// existed.
	/// </summary>
	public Transform ChestColliderContainer
	{
		get
		{
			if (this.chestContainer == null)
			{
				this.chestContainer = new GameObject("_ChestColliders").transform;
			}
			return this.chestContainer;
		}
	}

	public int SelectedChest
	{
		get
		{
			return this.selectedChest;
		}
	}

	public static string GetCampaignChestSkinName(string levelCodeName)
	{
		return UserChestBaseView.GetCampaignChestInitData(levelCodeName).chestSkinName;
	}

	/// <summary>
	/// Finds the campaign by level code name, then reads the chest init data keyed by "Arena" +
	/// arenaLevel + "_c". For example, arenaLevel 3 gives "Arena3_c". When no campaign matches, it
	/// logs an error and returns null.
	/// </summary>
	public static Core.InitData.ChestInitData GetCampaignChestInitData(string levelCodeName)
	{
		Core.InitData.CampaignInitData campaignInitData = PersistentSingleton<Core.InitData.InitDataManager>.instance.CampaignSettings.Find((Core.InitData.CampaignInitData x) => x.levelCodeName == levelCodeName);
		if (campaignInitData == null)
		{
			Debug.LogError("Can not find campain with codename = " + levelCodeName);
			return null;
		}
		return PersistentSingleton<Core.InitData.InitDataManager>.instance.ChestsDict["Arena" + campaignInitData.arenaLevel + "_c"];
	}

	public void InitCampagin(string playerDefendName)
	{
		// Every init path drops the callbacks from a previous setup, so callers who want
		// add/remove notifications must register again after init.
		this.RegisterCallbaks(null, null);
		// Any earlier campaign chest is destroyed before a new one may be made, so at most one
		// exists.
		if (this.fakeCampainChestView != null)
		{
			UnityEngine.Object.Destroy(this.fakeCampainChestView.gameObject);
			this.fakeCampainChestView = null;
		}
		this.IsEnemyBase = true;
		// All slots are marked occupied, which hides their placeholders and rays on a campaign
		// base.
		foreach (UserChestSlot slot in this.chestSlots)
		{
			this.UpdateChestDaisRay(slot, true);
		}
		CampaignScore campaignScore = PersistentSingleton<BackendServices>.instance.CampaignScores.Find((CampaignScore score) => score.campaignId == playerDefendName);
		// With three or more stars recorded for this campaign id, no chest is shown and the slots
		// stay marked occupied.
		if (campaignScore != null && campaignScore.stars >= 3)
		{
			return;
		}
		string campaignChestSkinName = UserChestBaseView.GetCampaignChestSkinName(playerDefendName);
		// Chest views always use the package of the first chest init entry, and the skin is
		// applied afterwards by InitRaw. This view gets slot index -1 and the
		// campaignChestLocation transform instead of a slot.
		string packageName = PersistentSingleton<Core.InitData.InitDataManager>.instance.Chests[0].packageName;
		this.fakeCampainChestView = AssetPool.LoadPrefabInstance<UserChestView>(packageName, base.transform.position, base.transform.rotation, false);
		if (this.fakeCampainChestView != null)
		{
			this.fakeCampainChestView.InitRaw(this, this.campaignChestLocation, campaignChestSkinName, -1, false, true);
		}
	}

	public void UpdateMainBaseShield(DateTime? userLevelProtectTillTime)
	{
		// The shield shows only if the time is strictly later than now; a null time hides it.
		if (userLevelProtectTillTime != null && userLevelProtectTillTime.Value.Subtract(TimeManager.CurrentUTCTime).TotalMilliseconds > 0.0)
		{
			this.IsBaseProtected = true;
		}
		else
		{
			this.IsBaseProtected = false;
		}
		this.shield.SetActive(this.IsBaseProtected);
	}

	public void InitDummy(MainBaseInfo mainBaseInfo)
	{
		this.RegisterCallbaks(null, null);
		this.owner = null;
		this.IsEnemyBase = true;
		// A dummy base takes its protection from the snapshot flag rather than from a time.
		this.IsBaseProtected = mainBaseInfo.isProtected;
		this.shield.SetActive(mainBaseInfo.isProtected);
		if (this.chestSlots.Count != Core.InitData.ChestInitData.maxChestCount)
		{
			Debug.LogError("ChestInitData.maxChestCount != chestLocations.Count");
		}
		this.SetUpDaisCollider(!this.IsEnemyBase);
		foreach (UserChestSlot userChestSlot in this.chestSlots)
		{
			this.UpdateChestDaisRay(userChestSlot, this.IsEnemyBase);
		}
		if (mainBaseInfo.chestInfos.Count > Core.InitData.ChestInitData.maxChestCount)
		{
			Debug.LogError("mainBaseInfo.chestInfos.Count > ChestInitData.maxChestCount");
		}
		UserChestBaseView.DestroyViews<UserChestView>(this.Chests);
		this.Chests = new List<UserChestView>();
		string packageName = PersistentSingleton<Core.InitData.InitDataManager>.instance.Chests[0].packageName;
		// The list position i picks the slot transform, while the view receives
		// chestInfo.slotIndex and the ray update uses that view's SlotIndex. Null entries leave
		// gaps, and positions past the slot count are logged and skipped.
		for (int i = 0; i < mainBaseInfo.chestInfos.Count; i++)
		{
			ChestInfo chestInfo = mainBaseInfo.chestInfos[i];
			if (chestInfo != null)
			{
				if (i >= this.chestSlots.Count)
				{
					Debug.LogError("index > chestLocations.Count");
				}
				else
				{
					UserChestView userChestView = AssetPool.LoadPrefabInstance<UserChestView>(packageName, base.transform.position, base.transform.rotation, false);
					if (userChestView != null)
					{
						userChestView.InitRaw(this, this.chestSlots[i].transform, chestInfo.chestSkinName, chestInfo.slotIndex, chestInfo.isProtected, false);
						this.UpdateChestDaisRay(this.chestSlots[userChestView.SlotIndex], true);
						this.Chests.Add(userChestView);
					}
				}
			}
		}
	}

	public void InitLive(User owner, List<UserChest> chests, List<UserGoblinChestWorker> chestGoblins)
	{
		this.RegisterCallbaks(null, null);
		// Old chest and worker views are destroyed and both lists replaced before anything new is
		// spawned.
		UserChestBaseView.DestroyViews<UserChestView>(this.Chests);
		UserChestBaseView.DestroyViews<UserChestWorkerView>(this.Workers);
		this.Chests = new List<UserChestView>();
		this.Workers = new List<UserChestWorkerView>();
		this.owner = owner;
		this.IsEnemyBase = true;
		if (owner != null)
		{
			// A base is the player's own only when the owner's id equals the local user's id; a
			// null owner stays an enemy base.
			this.IsEnemyBase = !User.LocalUser.UserId.Equals(owner.UserId);
		}
		this.UpdateMainBaseShield((owner != null) ? owner.GetProtectedTillTime() : null);
		if (Core.InitData.ChestInitData.maxChestCount > this.chestSlots.Count)
		{
			Debug.LogError("ChestInitData.maxChestCount > chestSlots.Count");
		}
		this.SetUpDaisCollider(!this.IsEnemyBase);
		foreach (UserChestSlot userChestSlot in this.chestSlots)
		{
			this.UpdateChestDaisRay(userChestSlot, this.IsEnemyBase);
		}
		// Workers are created before chests; LiveBaseUdate later pairs them with chests by slot
		// index.
		this.InitWorkers(chestGoblins);
		this.InitChests(chests, !this.IsEnemyBase);
		// Only the local user's own base gets owned chests and the polling coroutine.
		if (!this.IsEnemyBase)
		{
			base.StartCoroutine(this.LiveBaseUdate());
		}
	}

	public void AddChest(UserChest chest)
	{
		if (chest == null)
		{
			return;
		}
		// The slot is the chest's position in the owner's Chests list, so the owner must already
		// hold the chest. For example, a chest at position 1 goes to chestSlots[1].
		int chestIndex = this.owner.Chests.IndexOf(chest);
		if (chestIndex >= this.chestSlots.Count)
		{
			Debug.LogError("chest index >= chestLocations.Count");
		}
		string packageName = PersistentSingleton<Core.InitData.InitDataManager>.instance.Chests[0].packageName;
		UserChestView userChestView = AssetPool.LoadPrefabInstance<UserChestView>(packageName, base.transform.position, base.transform.rotation, false);
		if (userChestView != null)
		{
			userChestView.Init(this, chest, this.chestSlots[chestIndex], chestIndex, true);
			this.UpdateChestDaisRay(this.chestSlots[userChestView.SlotIndex], true);
			this.Chests.Add(userChestView);
			// The added-chest callback fires only after the view is placed and listed in Chests.
			if (this.onAddedChestView != null)
			{
				this.onAddedChestView(userChestView);
			}
		}
	}

	public void AddWorker(UserGoblinChestWorker worker)
	{
		// Creates one worker view from the first worker init entry's package and appends it,
		// without pairing it to any chest.
		string packageName = PersistentSingleton<Core.InitData.InitDataManager>.instance.UserChestWorkers[0].packageName;
		UserChestWorkerView userChestWorkerView = AssetPool.LoadPrefabInstance<UserChestWorkerView>(packageName, base.transform.position, base.transform.rotation, false);
		if (userChestWorkerView != null)
		{
			userChestWorkerView.Init(worker);
			this.Workers.Add(userChestWorkerView);
		}
	}

	public void InitWorkers(List<UserGoblinChestWorker> chestGoblins)
	{
		string packageName = PersistentSingleton<Core.InitData.InitDataManager>.instance.UserChestWorkers[0].packageName;
		for (int i = 0; i < chestGoblins.Count; i++)
		{
			UserGoblinChestWorker userGoblinChestWorker = chestGoblins[i];
			if (userGoblinChestWorker != null)
			{
				UserChestWorkerView userChestWorkerView = AssetPool.LoadPrefabInstance<UserChestWorkerView>(packageName, base.transform.position, base.transform.rotation, false);
				if (userChestWorkerView != null)
				{
					userChestWorkerView.Init(userGoblinChestWorker);
					this.Workers.Add(userChestWorkerView);
				}
			}
		}
	}

	/// <summary>
	/// Both callbacks are replaced together, so passing only one leaves the other null.
	/// </summary>
	internal void RegisterCallbaks(Action<UserChestView> onAddedChestView = null, Action<UserChestView> onRemoveChestView = null)
	{
		this.onAddedChestView = onAddedChestView;
		this.onRemoveChestView = onRemoveChestView;
	}

	/// <summary>
	/// Returns the first matching slot in list order, or null when none match.
	/// </summary>
	internal UserChestSlot GetSlot(Func<UserChestSlot, bool> selector)
	{
		int count = this.chestSlots.Count;
		for (int i = 0; i < count; i++)
		{
			if (selector(this.chestSlots[i]))
			{
				return this.chestSlots[i];
			}
		}
		return null;
	}

	internal void SetSlotSelected(int index)
	{
		// Works only while the victory panel exists, for picking a chest after a battle.
		if (Singleton<GUIGameplay>.instance == null || Singleton<GUIGameplay>.instance.victoryPanel == null)
		{
			Debug.LogError("Can't set slot selected, because it was made to be used only to select chest to steal after battle!");
			return;
		}
		PersistentSingleton<GUICommon>.instance.chestSlotManager.HideTexts();
		int count = this.Chests.Count;
		// An index above 2 is rejected, but only after the slot texts have already been hidden.
		if (index > 2)
		{
			Debug.LogError("Invalid slot index in SetSlotSelected in UserChestBaseView!");
			return;
		}
		// The chest on the given slot is selected and its claim button shown, and every other
		// chest is deselected. If no chest has that slot, all are deselected and selectedChest
		// keeps its old value.
		for (int i = 0; i < count; i++)
		{
			if (index == this.Chests[i].SlotIndex)
			{
				this.selectedChest = this.Chests[i].SlotIndex;
				this.Chests[i].Select();
				Singleton<GUIGameplay>.instance.victoryPanel.pvpPanel.chestClaimButtonsController.ShowClaimButtonWithIndex(index);
			}
			else
			{
				this.Chests[i].Deselect();
			}
		}
	}

	/// <summary>
	/// Returns the matches in slot order as a new array, which is empty when none match.
	/// </summary>
	internal UserChestSlot[] GetSlots(Func<UserChestSlot, bool> selector)
	{
		List<UserChestSlot> list = new List<UserChestSlot>();
		int count = this.chestSlots.Count;
		for (int i = 0; i < count; i++)
		{
			if (selector(this.chestSlots[i]))
			{
				list.Add(this.chestSlots[i]);
			}
		}
		return list.ToArray();
	}

	internal void RemoveChest(UserChestView userChestView)
	{
		// The remove callback runs before the view is destroyed, so listeners can still read it.
		if (this.onRemoveChestView != null)
		{
			this.onRemoveChestView(userChestView);
		}
		// Slot placeholders and rays reappear only on the player's own base.
		if (!this.IsEnemyBase)
		{
			this.UpdateChestDaisRay(this.chestSlots[userChestView.SlotIndex], false);
		}
		this.Chests.Remove(userChestView);
		UnityEngine.Object.Destroy(userChestView.gameObject);
	}

	private IEnumerator LiveBaseUdate()
	{
		WaitForSeconds wait = new WaitForSeconds(0.5f);
		// Worker pairing waits until every chest has a skin, checking every 0.5 seconds.
		foreach (UserChestView userChestView in this.Chests)
		{
			while (userChestView.Skin == null)
			{
				yield return wait;
			}
		}
		using (List<UserChestWorkerView>.Enumerator enumerator2 = this.Workers.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				UserChestWorkerView worker = enumerator2.Current;
				// A non-negative workingAtChest is matched to a chest's SlotIndex. An already
				// unlocked chest finishes its unlock; otherwise the worker is attached and starts
				// on it.
				if (worker.UserChestWorker.workingAtChest >= 0)
				{
					UserChestView userChestView2 = this.Chests.Find((UserChestView x) => x.SlotIndex == worker.UserChestWorker.workingAtChest);
					if (userChestView2 != null)
					{
						if (userChestView2.IsUnlocked)
						{
							userChestView2.TryFinishUnlock(null, null);
						}
						else
						{
							userChestView2.CurrentWorker = worker;
							worker.StartWorkingOn(userChestView2);
						}
					}
				}
			}
		}
		// In the build screen, while the tutorial is unfinished and at or before
		// FTUE_PARTY_REWARDS, the free chest is hidden.
		if (Singleton<GUIBuild>.instance && !User.LocalUser.TutorialFinished && (int)User.LocalUser.TutorialStage <= (int)Core.Enums.TutorialStage.FTUE_PARTY_REWARDS)
		{
			FTUEEventChestOpening.TryHideUserFreeChest();
		}
		// Repeats every half second for as long as the coroutine runs.
		for (;;)
		{
			yield return wait;
			// Opened chests are gathered into a separate list first, so RemoveChest can change
			// Chests without disturbing the enumeration.
			List<UserChestView> opened = this.Chests.FindAll((UserChestView x) => x.IsOpened);
			foreach (UserChestView chestToRemove in opened)
			{
				this.RemoveChest(chestToRemove);
			}
			foreach (UserChestView chest in this.Chests)
			{
				// Chests with BackendLock set, or with no skin yet, are skipped this tick. A
				// locked chest finishes unlocking once it is being unlocked and CanBeUnlocked
				// allows it.
				if (!chest.BackendLock)
				{
					if (!(chest.Skin == null))
					{
						if (chest.IsBeingProtected)
						{
							chest.RefreshShieldStatus();
						}
						if (!chest.IsUnlocked)
						{
							if (chest.IsBeingUnlocked && chest.CanBeUnlocked())
							{
								chest.TryFinishUnlock(null, null);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves each slot's collider under ChestColliderContainer while keeping its world position. It
	/// then resets the collider's local scale to one and points it along the slot's forward
	/// direction.
	/// </summary>
	private void SetUpDaisCollider(bool myBase)
	{
		bool flag = true;
		flag = false;
		Vector3 one = Vector3.one;
		int i = 0;
		int count = this.chestSlots.Count;
		while (i < count)
		{
			UserChestSlot userChestSlot = this.chestSlots[i];
			userChestSlot.collider.transform.SetParent(this.ChestColliderContainer, true);
			userChestSlot.collider.transform.localScale = one;
			userChestSlot.collider.transform.forward = ((!flag) ? userChestSlot.transform.forward : Vector3.Reflect(userChestSlot.transform.forward, Vector3.forward));
			i++;
		}
	}

	/// <summary>
	/// Clears the selection. Chest i goes to slot i, the loop stops at the first index past the
	/// slot count, and a null entry leaves its slot empty. Each created view triggers the added
	/// callback.
	/// </summary>
	private void InitChests(List<UserChest> chests, bool isChestsOwned)
	{
		this.selectedChest = -1;
		if (chests.Count > Core.InitData.ChestInitData.maxChestCount)
		{
			Debug.LogError("Chests count > ChestInitData.maxChestCount");
		}
		string packageName = PersistentSingleton<Core.InitData.InitDataManager>.instance.Chests[0].packageName;
		for (int i = 0; i < chests.Count; i++)
		{
			if (i >= this.chestSlots.Count)
			{
				Debug.LogError("index > chestLocations.Count");
				break;
			}
			UserChest userChest = chests[i];
			if (userChest != null)
			{
				UserChestView userChestView = AssetPool.LoadPrefabInstance<UserChestView>(packageName, base.transform.position, base.transform.rotation, false);
				if (userChestView != null)
				{
					userChestView.Init(this, userChest, this.chestSlots[i], i, isChestsOwned);
					this.UpdateChestDaisRay(this.chestSlots[userChestView.SlotIndex], true);
					this.Chests.Add(userChestView);
					if (this.onAddedChestView != null)
					{
						this.onAddedChestView(userChestView);
					}
				}
			}
		}
	}

	/// <summary>
	/// A true flag hides the transparent placeholder and, on free-chest slots, the ray. A false
	/// flag shows them and lifts the ray to rayHeigh above its parent; for example, rayHeigh 2
	/// gives local position (0, 2, 0).
	/// </summary>
	private void UpdateChestDaisRay(UserChestSlot userChestSlot, bool isChestPresent)
	{
		if (userChestSlot.transparentChest)
		{
			userChestSlot.transparentChest.SetActive(!isChestPresent);
		}
		if (userChestSlot.freeChestSlot)
		{
			if (userChestSlot.ray != null)
			{
				userChestSlot.ray.SetActive(!isChestPresent);
				if (!isChestPresent)
				{
					userChestSlot.ray.transform.localPosition = Vector3.up * this.rayHeigh;
				}
			}
			else
			{
				Debug.LogWarning("Free chest doesnt have ray attached");
			}
		}
	}

	/// <summary>
	/// Destroys the game object of each non-null view and then empties the list; a null list is
	/// ignored.
	/// </summary>
	private static void DestroyViews<T>(List<T> views) where T : Component
	{
		if (views == null)
		{
			return;
		}
		foreach (T view in views)
		{
			if (view != null)
			{
				UnityEngine.Object.Destroy(view.gameObject);
			}
		}
		views.Clear();
	}

	private void OnDestroy()
	{
		// The collider container is a separate root object, so it is not destroyed along with this
		// one and must be destroyed here.
		UnityEngine.Object.Destroy(this.ChestColliderContainer.gameObject);
	}

	/// <summary>
	/// Stays null for dummy bases and when InitLive receives no owner.
	/// </summary>
	private User owner;

	[Header("Shield settings")]
	[SerializeField]
	private GameObject shield;

	[Header("Chest slot settings")]
	[SerializeField]
	private List<UserChestSlot> chestSlots;

	[SerializeField]
	private Transform campaignChestLocation;

	private Transform chestContainer;

	private Action<UserChestView> onAddedChestView;

	private Action<UserChestView> onRemoveChestView;

	private UserChestView fakeCampainChestView;

	/// <summary>
	/// -1 means no chest is selected. InitChests resets it, and SetSlotSelected sets it to a slot
	/// index.
	/// </summary>
	private int selectedChest = -1;

	[Header("Ray settings")]
	[SerializeField]
	private float rayHeigh;

	[Header("Main Base")]
	public GameObject[] goldPiles;

	public GameObject goldMist;

	[Header("Other")]
	public RuntimeAnimatorController chestForOpenAnimator;
}
