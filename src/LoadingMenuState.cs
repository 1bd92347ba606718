using System.Collections;
using Assets.Scripts.Utilities.Tutorial2;
using Core;
using Core.Enums;
using ZenleRix;
using UnityEngine;

/// <summary>
/// 	The global game state that opens the menu once the application is initialized: it runs the
/// tutorial for a player who has not finished it, and loads the player's base.
/// </summary>
public class LoadingMenuState : GameState
{
	public override void Enter()
	{
		base.Enter();

		StartCoroutine(LoadMenu_Coroutine());
	}

	private IEnumerator LoadMenu_Coroutine()
	{
		// One frame later, so the change of state that led here is over before the next one.
		yield return null;

		User user = User.LocalUser;
		PersistentSingleton<GameManager>.instance.SetupBuildGame();

		if (!user.TutorialFinished)
		{
			PersistentSingleton<TutorialManager>.instance.Run();

			// The tutorial's first battle sets itself up (over the base's setup) and loads its own
			// map, so no base is loaded before it.
			if (user.TutorialStage == TutorialStageType.Start || user.TutorialStage == TutorialStageType.FirstBattle)
			{
				yield break;
			}
		}

		GameStateManager.GoToState(GameStateType.LoadingGameplay);
	}
}
