// Stand-in for the React behaviour-tree asset for Unity (namespace React): node results, a small tree of nodes
// (Sequence, Selector, ActionNode calling a behaviour's method by name), the Reactable that holds a tree with the
// behaviour types it calls, and the Reactor component that runs it. A Reactor ticks its tree once a frame (Update):
// the tree runs until a node answers Continue, which resumes on the next frame; a finished tree starts again from
// its root on the next frame. Action methods answer NodeResult or IEnumerator<NodeResult>, as the AI controllers'
// UpdateMovement, UpdateAttackTarget... do.
using System;
using System.Collections.Generic;
using System.Reflection;
using React;
using UnityEngine;

namespace React
{
	public enum NodeResult
	{
		Success,
		Failure,
		Continue,
	}

	/// <summary>A node of a tree: running it yields Continue while it is not done, then its Success or Failure.</summary>
	public abstract class BaseNode
	{
		public abstract IEnumerator<NodeResult> Run(Reactor reactor);

		/// <summary>Runs a child to its end, yielding each Continue; the last value yielded is the child's result.</summary>
		protected static IEnumerator<NodeResult> RunChild(BaseNode child, Reactor reactor, Action<NodeResult> done)
		{
			var task = child.Run(reactor);
			while (task.MoveNext())
			{
				if (task.Current != NodeResult.Continue)
				{
					done(task.Current);
					yield break;
				}
				yield return NodeResult.Continue;
			}
			// A node that ends without an answer has succeeded.
			done(NodeResult.Success);
		}
	}

	/// <summary>Runs its children in order while they succeed: fails at the first failure, else succeeds.</summary>
	public class Sequence : BaseNode
	{
		public readonly List<BaseNode> Children = new List<BaseNode>();

		public Sequence(params BaseNode[] children)
		{
			Children.AddRange(children);
		}

		public override IEnumerator<NodeResult> Run(Reactor reactor)
		{
			foreach (var child in Children)
			{
				NodeResult result = NodeResult.Success;
				var task = RunChild(child, reactor, r => result = r);
				while (task.MoveNext())
				{
					yield return task.Current;
				}
				if (result == NodeResult.Failure)
				{
					yield return NodeResult.Failure;
					yield break;
				}
			}
			yield return NodeResult.Success;
		}
	}

	/// <summary>Runs its children in order until one succeeds: succeeds then, else fails.</summary>
	public class Selector : BaseNode
	{
		public readonly List<BaseNode> Children = new List<BaseNode>();

		public Selector(params BaseNode[] children)
		{
			Children.AddRange(children);
		}

		public override IEnumerator<NodeResult> Run(Reactor reactor)
		{
			foreach (var child in Children)
			{
				NodeResult result = NodeResult.Failure;
				var task = RunChild(child, reactor, r => result = r);
				while (task.MoveNext())
				{
					yield return task.Current;
				}
				if (result == NodeResult.Success)
				{
					yield return NodeResult.Success;
					yield break;
				}
			}
			yield return NodeResult.Failure;
		}
	}

	/// <summary>
	/// Calls the named method (no parameters) of a behaviour on the Reactor's GameObject. A method answering
	/// IEnumerator&lt;NodeResult&gt; runs as a task over frames; one answering NodeResult answers at once.
	/// </summary>
	public class ActionNode : BaseNode
	{
		public readonly string FunctionName;

		public ActionNode(string functionName)
		{
			FunctionName = functionName;
		}

		public override IEnumerator<NodeResult> Run(Reactor reactor)
		{
			Func<object> function = reactor.FindFunction(FunctionName);
			if (function == null)
			{
				Debug.LogError("[React] No behaviour on " + reactor.name + " has the action " + FunctionName);
				yield return NodeResult.Failure;
				yield break;
			}
			object answer = function();
			var task = answer as IEnumerator<NodeResult>;
			if (task == null)
			{
				yield return (NodeResult)answer;
				yield break;
			}
			while (task.MoveNext())
			{
				yield return task.Current;
				if (task.Current != NodeResult.Continue)
				{
					yield break;
				}
			}
			yield return NodeResult.Success;
		}
	}

	/// <summary>A behaviour tree: its root, and the behaviour types (components) whose methods its actions call.</summary>
	public class Reactable
	{
		public BaseNode Root;

		public readonly List<Type> Behaviours = new List<Type>();
	}
}

// The Reactor is reached without a namespace (Entity names it bare), so it sits in the global namespace.
/// <summary>Runs a Reactable on its GameObject, one tick a frame while enabled.</summary>
public class Reactor : MonoBehaviour
{
	public Reactable reactable;

	/// <summary>When false the Reactor starts disabled, waiting for someone to enable it.</summary>
	public bool awakeEnabled = true;

	IEnumerator<NodeResult> running;
	Reactable runningReactable;
	readonly Dictionary<string, Func<object>> functions = new Dictionary<string, Func<object>>();

	/// <summary>The answer of the last finished run of the tree (Continue while none has finished).</summary>
	public NodeResult LastResult { get; private set; } = NodeResult.Continue;

	void Awake()
	{
		if (!awakeEnabled)
		{
			enabled = false;
		}
	}

	void OnDisable()
	{
		// A disabled Reactor drops the run in progress; enabled again, it starts from the root.
		running = null;
	}

	void Update()
	{
		if (reactable == null || reactable.Root == null)
		{
			return;
		}
		if (runningReactable != reactable)
		{
			runningReactable = reactable;
			functions.Clear();
			running = null;
		}
		if (running == null)
		{
			running = reactable.Root.Run(this);
		}
		if (!running.MoveNext())
		{
			LastResult = NodeResult.Success;
			running = null;
		}
		else if (running.Current != NodeResult.Continue)
		{
			LastResult = running.Current;
			running = null;
		}
	}

	/// <summary>The named parameterless method of a behaviour on this GameObject, or null when none has it.</summary>
	public Func<object> FindFunction(string functionName)
	{
		Func<object> function;
		if (functions.TryGetValue(functionName, out function))
		{
			return function;
		}
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		foreach (var behaviour in GetComponents<MonoBehaviour>())
		{
			if (behaviour == null || behaviour == this)
			{
				continue;
			}
			MethodInfo method = behaviour.GetType().GetMethod(functionName, flags, null, Type.EmptyTypes, null);
			if (method == null)
			{
				continue;
			}
			if (method.ReturnType == typeof(NodeResult))
			{
				var call = (Func<NodeResult>)method.CreateDelegate(typeof(Func<NodeResult>), behaviour);
				function = () => call();
			}
			else if (method.ReturnType == typeof(IEnumerator<NodeResult>))
			{
				var call = (Func<IEnumerator<NodeResult>>)method.CreateDelegate(typeof(Func<IEnumerator<NodeResult>>), behaviour);
				function = () => call();
			}
			else
			{
				continue;
			}
			functions[functionName] = function;
			return function;
		}
		return null;
	}
}
