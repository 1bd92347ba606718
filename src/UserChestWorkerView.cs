/*
 * Represents the goblin worker that unlocks a chest. Init stores the backend worker record, loads
 * the GoblinChestWorker skin, hooks its animator events and parks the worker inactive.
 * StartWorkingOn, called from UserChestView after the backend accepts an unlock, shows it at the
 * chest; StopWorking hides it again. Animation events from the worker's animator become triggers
 * on the chest's animator, so the chest's jump, fall and open reactions follow the worker's
 * animation.
 */
using UnityEngine;

public class UserChestWorkerView : MonoBehaviour
{
	private UserChestView currentWorkOnChest;

	public UserGoblinChestWorker UserChestWorker { get; private set; }

	/// <summary>
	/// Requires both the backend record's workingAtChest to be 0 or more and a chest assigned
	/// locally.
	/// </summary>
	public bool IsWorking
	{
		get
		{
			return UserChestWorker.workingAtChest >= 0 && currentWorkOnChest != null;
		}
	}

	public UserChestWorkerSkin Skin { get; private set; }

	public void Init(UserGoblinChestWorker worker)
	{
		if (worker == null)
		{
			Debug.LogError("???");
		}
		UserChestWorker = worker;
		LoadSkin();
	}

	/// <summary>
	/// Parents the worker to the chest's parent rather than the chest, copying its position and
	/// rotation at unit scale. The main renderer is re-enabled because the disappear event hides
	/// it.
	/// </summary>
	public void StartWorkingOn(UserChestView userChestView)
	{
		base.gameObject.SetActive(true);
		if (Skin != null)
		{
			Skin.mainRenderer.enabled = true;
		}
		currentWorkOnChest = userChestView;
		base.transform.parent = userChestView.transform.parent;
		base.transform.position = userChestView.transform.position;
		base.transform.rotation = userChestView.transform.rotation;
		base.transform.localScale = Vector3.one;
	}

	public void StopWorking()
	{
		currentWorkOnChest = null;
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Reuses an existing skin instance and adds the animator event handler only if absent, then
	/// calls StopWorking so a freshly loaded worker starts hidden.
	/// </summary>
	protected void LoadSkin()
	{
		string skinKey = "GoblinChestWorker";
		if (Skin == null)
		{
			Skin = AssetPool.LoadPrefabInstance<UserChestWorkerSkin>(skinKey, base.transform.position, Quaternion.identity, false);
		}
		if (Skin == null)
		{
		}
		else
		{
			Skin.transform.parent = base.transform;
			Skin.transform.ResetLocals();
			UserChestWorkerAnimatorEventHandler userChestWorkerAnimatorEventHandler = Skin.animator.GetComponent<UserChestWorkerAnimatorEventHandler>();
			if (userChestWorkerAnimatorEventHandler == null)
			{
				userChestWorkerAnimatorEventHandler = Skin.animator.gameObject.AddComponent<UserChestWorkerAnimatorEventHandler>();
			}
			if (userChestWorkerAnimatorEventHandler != null)
			{
				userChestWorkerAnimatorEventHandler.SetCallbacks(OnChestShouldBeOpened, OnGoblinShouldDisappear, OnWorkerJumpOnJemmyBar, OnGoblinFall);
			}
			StopWorking();
		}
	}

	private void OnGoblinFall()
	{
		if (currentWorkOnChest.Skin != null && currentWorkOnChest.Skin.animator != null)
		{
			currentWorkOnChest.Skin.animator.SetTrigger("OnGoblinFallDown");
		}
	}

	private void OnWorkerJumpOnJemmyBar()
	{
		if (currentWorkOnChest.Skin != null && currentWorkOnChest.Skin.animator != null)
		{
			currentWorkOnChest.Skin.animator.SetTrigger("OnGoblinJump");
		}
	}

	/// <summary>
	/// Spawns the disappear effect at the body middle and hides the renderer, leaving the object
	/// active until StopWorking.
	/// </summary>
	private void OnGoblinShouldDisappear()
	{
		FXPoolController.CreateFxEffect<Transform>(Skin.disappearEffect, FXPoolController.Transform, Skin.middleOfBody.position, Quaternion.identity, -1);
		if (Skin != null)
		{
			Skin.mainRenderer.enabled = false;
		}
	}

	private void OnChestShouldBeOpened()
	{
		if (currentWorkOnChest.Skin != null && currentWorkOnChest.Skin.animator != null)
		{
			currentWorkOnChest.Skin.animator.SetTrigger("IsOpened");
		}
	}
}
