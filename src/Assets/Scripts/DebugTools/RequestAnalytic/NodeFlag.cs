/*
 * Declares a two-value marker for a node, Open (0) or Close (1), not combinable as flags.
 */
using UnityEngine;

namespace Assets.Scripts.DebugTools.RequestAnalytic
{
	public enum NodeFlag
	{
		Open,
		Close
	}
}
