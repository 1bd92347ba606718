/*
 * The two roles a player can take, Attack or Defend.
 */
namespace Core.Enums
{
	public enum PlayerRole
	{
		Attack,
		Defend
	}
}
