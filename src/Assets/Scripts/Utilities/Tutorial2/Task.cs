/*
 * Contract for a task: Run yields as an IEnumerator with an optional done callback, and ToJson
 * returns a string.
 */
using System.Collections;

namespace Assets.Scripts.Utilities.Tutorial2
{
	public interface Task
	{
		IEnumerator Run(System.Action onTaskDone = null);
		string ToJson();
	}
}
