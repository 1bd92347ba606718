/// <summary>
/// The global states of the application; GameStateManager holds one state object per value.
/// </summary>
public enum GameStateType
{
	Initializing,
	LoadingMenu,
	MainMenu,
	LoadingGameplay,
	PlayingGameplay,
	FinishingGameplay
}
