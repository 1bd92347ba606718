namespace Core.Enums
{
	/// <summary>
	/// Kind of battle a GameSetup describes. The code names the attacking battle in several ways:
	/// GameManager sets Attack for campaign and PvP setups, GameplayManager tests Campaign to start
	/// and time them, GameResources tests Pvp to load the attacker's cards, GameSetup.IsPvpGameSetup
	/// tests Normal, and the HUD tests SkirmishA for campaign stages. They are one mode, so those
	/// names share Attack's value. Defend is the build view.
	/// </summary>
	public enum GameMode
	{
		Attack,
		Defend,
		Tutorial,
		WarBase,

		Campaign = Attack,
		Pvp = Attack,
		Normal = Attack,
		SkirmishA = Attack
	}
}
