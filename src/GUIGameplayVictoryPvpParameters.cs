/*
 * Carries the battle result handed to the PvP victory panel. Set fills the names, stars and
 * trophies and marks the object set, while UnSet clears only the flag and leaves the old values in
 * place.
 */
using System.Collections.Generic;

public class GUIGameplayVictoryPvpParameters
{
	public string LocalPlayerName { get; private set; }

	public string EnemyPlayerName { get; private set; }

	public int Stars { get; private set; }

	public int Trophy { get; private set; }

	public List<string> CardsToDisplay { get; private set; }

	public bool IsSet { get; private set; }

	public void UnSet()
	{
		IsSet = false;
	}

	public GUIGameplayVictoryPvpParameters Set(string localPlayerName = "", string enemyName = "", int stars = 0, int trophy = 0)
	{
		LocalPlayerName = localPlayerName;
		EnemyPlayerName = enemyName;
		Stars = stars;
		Trophy = trophy;
		IsSet = true;
		return this;
	}
}
