/*
 * Sets one playback speed on every particle system under this object, applying the inspector value
 * at Awake.
 */
using UnityEngine;

public class ParticleSystemPlaybackSpeed : MonoBehaviour {
	private ParticleSystem[] pSystems;
	public float playbackSpeed = 1f;

	public void SetPlaybackSpeed(float f) {
		// The array is filled once and only from active children, so systems added or activated
		// later keep their old speed.
		if(pSystems == null)
			pSystems = GetComponentsInChildren<ParticleSystem>();
		
		if(pSystems!=null)
			foreach(ParticleSystem p in pSystems)
				p.playbackSpeed = f;
		else Debug.LogError("GameObject has no ParticleSystem");
	}

	void Awake() {
		SetPlaybackSpeed(playbackSpeed);
	}
}
