/// <summary>
/// State of the rewards window's roulette; it waits until the player spins.
/// </summary>
public enum RouletteState
{
	Waiting
}
