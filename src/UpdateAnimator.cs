using UnityEngine;

/// <summary>
/// Plays one animator state each time it is triggered; needs an Animator on the same object.
/// </summary>
public class UpdateAnimator : UpdateBase {
	public string StateName;
	Animator animator;
	
	public override void DoUpdate() {
		base.DoUpdate();
		// Triggered from OnEnable before Start runs, so the animator may need fetching here.
		if (animator == null) animator = GetComponent<Animator>();
		animator.Play(StateName);
	}

	protected override void Start() {
		base.Start();
		animator = GetComponent<Animator>();
	}	
}
