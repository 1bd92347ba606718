using System.Collections;
using Core;
using ZenleRix;
using UnityEngine;

/// <summary>
/// 	The global game state while a gameplay (a battle, a replay or the base) runs. The loading
/// screen fills up and hides once the gameplay is ready to be shown.
/// </summary>
public class PlayingGameplayState : GameState
{
	public override void Enter()
	{
		base.Enter();

		StartCoroutine(ShowGameplay_Coroutine());
	}

	private IEnumerator ShowGameplay_Coroutine()
	{
		while (DestroyableSingleton<GameplayManager>.instance == null || !DestroyableSingleton<GameplayManager>.instance.CheckIfGameIsReadyToShow())
		{
			yield return null;
		}

		LoadingScreen loadingScreen = LoadingScreen.instance;

		if (loadingScreen.IsVisible)
		{
			// The bar runs to the end first; the screen hides when it is full.
			loadingScreen.SetCallbackAtFinishedLoadingProgress(loadingScreen.Hide);
			loadingScreen.AllAssetsAndInstancesAreLoaded();
		}
	}
}
