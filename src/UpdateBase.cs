/*
 * Base for components animated by an UpdateManager. Start registers with the assigned manager;
 * with no manager, OnEnable calls DoUpdate directly when UpdateOnEnable is set.
 */
using UnityEngine;

public class UpdateBase : MonoBehaviour {
	public float UpdateTime = 3;
	public float UpdateStartDelay;
	public UpdateManager UpdateManager;
	public bool UpdateOnEnable;
	public int QueueIx;

	protected bool doUpdate;
	
	public virtual void DoUpdate() {
	}

	protected virtual void Start() {
		if (UpdateManager) {
			UpdateManager.AddToUpdateList(this);
		}
	}

	protected virtual void OnEnable() {
		if (UpdateOnEnable && !UpdateManager) {
			DoUpdate();
		}
	}
}
