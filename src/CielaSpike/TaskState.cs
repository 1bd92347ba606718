/*
 * Five states a task can report, from Init (0) through Running to Done, Cancelled or Error (4).
 */
namespace CielaSpike
{
	public enum TaskState
	{
		Init,
		Running,
		Done,
		Cancelled,
		Error
	}
}
