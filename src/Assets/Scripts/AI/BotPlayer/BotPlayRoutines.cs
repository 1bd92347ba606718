/*
 * Declares two state enums: a routine is idle or executing, and a task goes through idle, in
 * progress, failed or succeeded.
 */
namespace Assets.Scripts.AI.BotPlayer
{
	public enum RountineTaskState
	{
		Idle,
		Executing
	}

	public enum SecureTaskState
	{
		Idle,
		InProgress,
		Failed,
		Succeeded
	}
}
