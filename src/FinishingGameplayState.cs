using UnityEngine;
using ZenleRix;

/// <summary>
/// 	The global game state for finishing the gameplay.
/// </summary>
public class FinishingGameplayState : GameState 
{
	public FinishingGameplayState () { }

	/// <summary>
	/// Shows the loading screen on entry so it covers the switch away from the match.
	/// </summary>
	public override void Enter()
	{
		base.Enter();

		LoadingScreen.instance.Show();
	}

	public override void Exit() 
	{
		base.Exit();
	}
}
