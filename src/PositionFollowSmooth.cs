using UnityEngine;

public class PositionFollowSmooth : MonoBehaviour
{
	public Transform target;
	public float speed = 1f;

	public event System.Action<PositionFollowSmooth> onTargetReach;

	private Transform trans;

	void Awake() {
		trans = transform;
	}

	void Update() {
		if(trans != null && target != null) {
			Vector3 toTarget = target.position - trans.position;
			float distToTarget = toTarget.magnitude;
			float moveDist = speed*Time.deltaTime;
			// Snaps to the target when this frame's step would reach or overshoot it. For example, speed 2 and
			// deltaTime 0.5 give a step of 1.
			if(distToTarget <= moveDist) {
				trans.position = target.position;
				if(onTargetReach != null) {
					onTargetReach(this);
					// The callback fires once, so listeners must subscribe again for the next
					// arrival.
					onTargetReach = null;
				}
			} else {
				trans.position = trans.position+toTarget*(moveDist/distToTarget);
			}
		}
	}

	/// <summary>
	/// Disabling drops any pending arrival listeners.
	/// </summary>
	void OnDisable() {
		onTargetReach = null;
	}
}
