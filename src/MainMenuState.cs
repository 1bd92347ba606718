using System.Collections;
using Core;
using ZenleRix;
using UnityEngine;

/// <summary>
/// 	The global game state for going back to the player's base from a battle or a replay.
/// </summary>
public class MainMenuState : GameState
{
	public override void Enter()
	{
		base.Enter();

		StartCoroutine(BackToBase_Coroutine());
	}

	private IEnumerator BackToBase_Coroutine()
	{
		// One frame later, so the screen that asked for the menu has finished its own exit.
		yield return null;

		PersistentSingleton<GameManager>.instance.SetupBuildGame();
		GameStateManager.GoToState(GameStateType.LoadingGameplay);
	}
}
