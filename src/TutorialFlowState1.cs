using System;
using UnityEngine;

/// <summary>
/// A tutorial flow state that logs and then immediately reports it has finished.
/// </summary>
public static class TutorialFlowState1
{
	[GameFlowStateCreateMethod("Tutorial/State1")]
	public static void PlayState(Action onStateFinished)
	{
		Debug.Log("Tutorial1");
		onStateFinished();
	}
}
