using System;
using System.Linq;
using Newtonsoft.Json;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// One tutorial task as data: the name of its class (type, e.g. "TSFirstBattle") and the
	/// task's own JSON (data, what Task.ToJson writes). ToTask makes the task again.
	/// </summary>
	[Serializable]
	public class TaskRawData
	{
		public string type;
		public string data;

		public TaskRawData()
		{
		}

		public TaskRawData(Task task)
		{
			type = task.GetType().Name;
			data = task.ToJson();
		}

		public Task ToTask()
		{
			Type taskType = FindTaskType(type);
			if (taskType == null)
			{
				throw new InvalidOperationException("Unknown tutorial task type: " + type);
			}

			return (Task)JsonConvert.DeserializeObject(string.IsNullOrEmpty(data) ? "{}" : data, taskType);
		}

		/// <summary>
		/// Accepts the class name alone (looked up among the tasks of this namespace) or the full
		/// name.
		/// </summary>
		private static Type FindTaskType(string typeName)
		{
			if (string.IsNullOrEmpty(typeName))
			{
				return null;
			}

			string fullName = typeName.Contains('.') ? typeName : typeof(Task).Namespace + "." + typeName;
			return typeof(Task).Assembly.GetTypes()
				.FirstOrDefault(t => t.FullName == fullName && typeof(Task).IsAssignableFrom(t) && !t.IsAbstract);
		}
	}
}
