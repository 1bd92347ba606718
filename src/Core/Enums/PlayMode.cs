namespace Core.Enums
{
	/// <summary>
	/// How GameplayManager runs a battle: live (it sets PvP) or as a replay (Playback). The HUD
	/// tests the live mode as Game and the victory panel as Normal, so those names share PvP's
	/// value.
	/// </summary>
	public enum PlayMode
	{
		PvP,
		Playback,

		Game = PvP,
		Normal = PvP
	}
}
