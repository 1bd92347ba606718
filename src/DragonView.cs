/*
 * Presents the dragon, including its egg form, by turning interaction, stun, egg-growth and hatch
 * events into animator parameters. Initialize records this view in the static lastDragonView,
 * syncs the stun state from the defend settings' dragon and applies the build-mode offset to the
 * skin. The touch, feed, train, play and sheep-proximity reactions fire only when the local user's
 * current dragon is past stage 1, and touch also fires when forced. OnDestroy notifies
 * onViewBeingDestroyed and clears lastDragonView only if it still points to this view.
 */
using UnityEngine;
using System;
using Core;
using Core.InGameModels;

[DefaultValueOnAppResetClass]
public class DragonView : BossView
{
    public static DragonView lastDragonView = null;
	#region public properties and delegates
	public DragonSkin DragonSkin{ get; private set; }
    public Action<DragonView> onViewBeingDestroyed;
	#endregion
	#region private vars
	private Transform stunEffect = null;
	#endregion
	#region public methods
	public override void Initialize (Entity entity)
	{
		base.Initialize (entity);
        lastDragonView = this;

		UserDragon dragon = GameplayManager.instance.DefendSettings.dragon;
		// A missing dragon counts as not stunned.
		OnIsStunnedChange (dragon != null && dragon.isStunned);

		
		DragonSkin = skin as DragonSkin;

		if (DragonSkin && GameplayManager.instance.GameSetup.isBuildMode)
		{
			DragonSkin.transform.localPosition = DragonSkin.buildModePositionOffset;
		}
	}
	
	public void OnTouch(bool forceForEgg = false)
	{
		if (User.LocalUser.GetCurrentDragon().stage > 1 || forceForEgg )
		{
			AnimController.SetTrigger("touched");
		}
	}

	public void OnFeed()
	{
		if (User.LocalUser.GetCurrentDragon().stage > 1)
		{
			AnimController.SetTrigger("feed");
		}
	}

	public void OnTrain()
	{
		if (User.LocalUser.GetCurrentDragon().stage > 1)
		{
			AnimController.SetTrigger("train");
			(AnimController as Animations.DragonAnimator).SpawnDecoy();
		}
	}

	public void OnHappy()
	{
		if (User.LocalUser.GetCurrentDragon().stage > 1)
		{
			AnimController.SetTrigger("play");
		}
	}

    public void OnSheepCloseStateChange(bool isClose)
    {
        if (User.LocalUser.GetCurrentDragon().stage > 1)
        {
            AnimController.SetBool("isSheepClose", isClose);
        }
    }

	public void OnIsStunnedChange(bool isStunned)
	{
		AnimController.SetBool ("isStunned", isStunned);

		// Keeps at most one stun effect: it is destroyed when the stun ends and created under the
		// head when the stun starts, so repeated calls with the same value only set the animator
		// bool again.
		if (!isStunned && stunEffect != null)
		{
			Destroy (stunEffect.gameObject);
			stunEffect = null;
		}
		else if (isStunned && stunEffect == null)
		{
			stunEffect = Instantiate(PersistentSingleton<DragonManager>.instance.stunDragonPrefab, HealthBarOriginPos, Quaternion.identity);
			stunEffect.parent = RendSettings.head;
			stunEffect.ResetLocals();
			// ResetLocals runs first, so the effect ends up exactly one unit above the head pivot.
			stunEffect.localPosition += Vector3.up;

		}
	}
	
	public void SetEggStage(int stage, int maxStage)
	{
		// Picks one of nine cells in a 3x3 texture atlas, frame 0 being the top-left cell; e.g.
		// stage 2 of maxStage 5 gives floor(18/4)=4, row 1, column 1, offset (1/3, 1/3). Frames
		// are capped at 8, and only frame 8 triggers firstOpenEyes.
		int frames = Mathf.FloorToInt(9f * stage / (maxStage - 1));
        if (frames > 8) frames = 8;
		int frameRow = 2 - frames / 3;
		int frameCol = frames % 3;
		float invTexSize = 1f/3;
		MainRenderer.material.SetTextureScale("_MainTex", new Vector3(invTexSize, invTexSize));
		MainRenderer.material.SetTextureOffset("_MainTex", new Vector2(frameCol * invTexSize, frameRow * invTexSize));
		AnimController.SetInt("eggStage", frames);
		if (frames == 8)
		{
			AnimController.SetTrigger("firstOpenEyes");
		}
		else
		{
			AnimController.SetTrigger("touched");
		}
	}

	public void HatchEgg()
	{
		AnimController.SetTrigger("hatch");
	}

	#endregion
	protected override void OnDestroy()
	{
        if (onViewBeingDestroyed != null)
        {
            onViewBeingDestroyed(this);
        }

        if (lastDragonView == this)
        {
            lastDragonView = null;
        }
		
		base.OnDestroy ();
	}

    /// <summary>
    /// Death reuses the stunned animation and effect.
    /// </summary>
    protected override void OnDeath()
    {
        base.OnDeath();
        OnIsStunnedChange(true);
    }
}
