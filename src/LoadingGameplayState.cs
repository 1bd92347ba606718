using System.Collections;
using Core;
using ZenleRix;
using UnityEngine;

/// <summary>
/// 	The global game state for loading the map of the game GameManager has set up (a battle, a
/// replay or the player's base). It covers the switch with the loading screen, removes the
/// previous gameplay, loads the map and moves on once the new gameplay is initialized.
/// </summary>
[DefaultValueOnAppResetClass]
public class LoadingGameplayState : GameState
{
	/// <summary>
	/// True once a gameplay has been loaded since the application started.
	/// </summary>
	[DefaultValueOnAppReset(false)]
	public static bool WasFirstLoadingGameplay;

	public override void Enter()
	{
		base.Enter();

		LoadingScreen.instance.Show();

		GameManager gameManager = PersistentSingleton<GameManager>.instance;

		// The previous gameplay goes first; this also clears the manager's instance, so the wait
		// below sees only the manager of the new map.
		if (DestroyableSingleton<GameplayManager>.instance != null)
		{
			gameManager.UnloadGameplay();
		}

		gameManager.LoadGameplay();

		StartCoroutine(WaitForGameplay_Coroutine());
	}

	private IEnumerator WaitForGameplay_Coroutine()
	{
		// GameResources initializes the gameplay once the map and its resources are loaded.
		while (DestroyableSingleton<GameplayManager>.instance == null || !DestroyableSingleton<GameplayManager>.instance.IsGameInitialized)
		{
			yield return null;
		}

		WasFirstLoadingGameplay = true;
		GameStateManager.GoToState(GameStateType.PlayingGameplay);
	}
}
