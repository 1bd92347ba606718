/*
 * Relays two parameterless notifications to callbacks stored by Init. Each public handler invokes
 * its stored Action only when one was supplied, so calls made before Init, or after Init received
 * null, do nothing.
 */
using System;
using UnityEngine;

using Core;

// -----------------------------------------------------------------

public class CardUpgradeAnimationEventHandler : MonoBehaviour 
{
	private Action	onEvolveAnimationEnded;
	private Action	onEvolveScaleEffectFinished;

	// -----------------------------------------------------------------

	public void Init(Action onEvolveAnimationEnded, Action onEvolveScaleEffectFinished)
	{
		// Calling Init again replaces both callbacks rather than adding to them.
		this.onEvolveAnimationEnded = onEvolveAnimationEnded;
		this.onEvolveScaleEffectFinished = onEvolveScaleEffectFinished;
	}

	// --------------------------------------------------------------------------------

	public void OnEvolveAnimationEnded()
	{
		if(onEvolveAnimationEnded != null)
			onEvolveAnimationEnded();
	}

	// -----------------------------------------------------------------

	public void OnEvolveScaleEffectFinished()
	{
		if(onEvolveScaleEffectFinished != null)
			onEvolveScaleEffectFinished();
	}
}
