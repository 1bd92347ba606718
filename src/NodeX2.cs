using System.Collections.Generic;
using Assets.Scripts.AI.AiAnalytic;

/// <summary>
/// Decision graph node with two outgoing edges: Yes (or the first one added without a flag) and
/// No (or the second).
/// </summary>
public class NodeX2 : AbsNode
{
	private AbsNode first;
	private AbsNode second;

	public NodeX2(string content) : base(content)
	{
	}

	public override IEnumerable<AbsNode> Children
	{
		get
		{
			yield return first;
			yield return second;
		}
	}

	public override NodeFlag CheckChildFlag(AbsNode child)
	{
		if (first == child) return NodeFlag.Yes;
		if (second == child) return NodeFlag.No;
		return NodeFlag.NoFlag;
	}

	public override void AddChild(AbsNode child, NodeFlag childFlag)
	{
		switch (childFlag)
		{
			case NodeFlag.Yes:
				first = child;
				break;
			case NodeFlag.No:
				second = child;
				break;
			default:
				if (first == null)
				{
					first = child;
				}
				else
				{
					second = child;
				}
				break;
		}
	}
}
