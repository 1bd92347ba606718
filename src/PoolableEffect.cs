/*
 * Pooled effects form a tree, because at Awake each one links to its nearest ancestor effect,
 * which keeps a list of its children. Initialize reactivates children that were active at Awake
 * and, at the root only, stops and clears every particle system. Release on a child only
 * deactivates it, while the root hands its transform to FXPoolController, delayed by the longest
 * trail time so trails can fade. isInPool turns repeated Release calls into no-ops until the next
 * Initialize.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolableEffect : MonoBehaviour
{
	public Transform Transform { get; protected set; }
	public GameObject GameObject { get; protected set; }

	protected PoolableEffect parentPoolableEffect;
	protected List<PoolableEffect> childs;

	protected ParticleSystem[] particles;
	/// <summary>
	/// A negative value means not yet measured; once measured from all trails, inactive ones
	/// included, it is kept for later releases.
	/// </summary>
	protected float maxTrailTime = -1f;

	protected bool isInPool;
	public bool IsInPool { get { return isInPool; } }

	[HideInInspector]
	internal bool wasActiveOnAwake;
	[HideInInspector]
	public int ownerId = -1;	

	public void SetOwnerId(int id) {
		if(parentPoolableEffect != null) parentPoolableEffect.SetOwnerId(id);
		ownerId = id;
	}

	public void RegisterChild(PoolableEffect autodestroy) {
		if(childs == null)
			childs = new List<PoolableEffect>();
		
		childs.Add(autodestroy);
	}
	
	public virtual void Initialize() {
		if(childs != null)
		foreach(PoolableEffect child in childs) {
			if(child.wasActiveOnAwake) child.GameObject.SetActive(true);
			child.Initialize();
		}
		
		if(parentPoolableEffect == null) ResetParticles();
		isInPool = false;
	}
	
	public virtual void Release() {
		if(isInPool) return;
		isInPool = true;		

		if(parentPoolableEffect != null) {
			GameObject.SetActive(false);
			return;
		}

		if(maxTrailTime < 0f) {
			TrailRenderer[] trails = Transform.GetComponentsInChildren<TrailRenderer>(true);
			for(int i = 0; i < trails.Length; i++) {
				// With trails of 0.5 and 1.2 seconds this ends at 1.2, so the release waits 1.2
				// seconds.
				if(maxTrailTime < trails[i].time)
					maxTrailTime = trails[i].time;
			}
		}
		
		if(maxTrailTime < 0f)
			FXPoolController.Release(transform);
		else
			FXPoolController.ReleaseAfterTime(transform, maxTrailTime);
	}

	internal void ScanParent() {
		Transform parent = Transform.parent;
		while(parent != null) {
			PoolableEffect pe = parent.GetComponent<PoolableEffect>();
			if(pe != null) {
				parentPoolableEffect = pe;
				pe.RegisterChild(this);
				break;
			}
			parent = parent.parent;
		}
	}

	protected virtual void Awake() {
		Transform = transform;
		GameObject = gameObject;
		wasActiveOnAwake = gameObject.activeSelf;
		ScanParent();
	}
		
	private void ResetParticles() {
		if(particles == null)
			particles = Transform.GetComponentsInChildren<ParticleSystem>(true);
		
		foreach(ParticleSystem p in particles)
			if(p!=null) {
				p.Stop(false);
				p.Clear(false);
			} else Debug.LogError("Particle removed from "+name);
	}
}
