namespace UnityEngine
{
	using System.Diagnostics;

	/// <summary>
	/// Lives in the UnityEngine namespace so any script with using UnityEngine reaches it
	/// unqualified.
	/// </summary>
	public static class Assertion
	{
		/// <summary>
		/// Calls compile away, arguments included, unless one of these symbols is defined where the
		/// call is made.
		/// </summary>
		[Conditional("UNITY_EDITOR"), Conditional("DEBUG_LEVEL_LOG"), Conditional("DEVELOPMENT_BUILD")]
		public static void Assert(bool condition)
		{
			
		}

		[Conditional("UNITY_EDITOR"), Conditional("DEBUG_LEVEL_LOG"), Conditional("DEVELOPMENT_BUILD")]
		public static void Assert(bool condition, string assertString)
		{
			
		}

		/// <summary>
		/// Asserts the supplied condition using an assert specific string you can reference back to. Additionally you can supply a flag to indicate
		/// whether the condition should cause an Unity breakpoint.  This assert will output a call stack so that a QA member can easily reproduce the problem.
		/// </summary>
		/// <param name="condition">Condition.</param>
		/// <param name="assertString">Assert string.</param>
		/// <param name="pauseOnFail">If set to <c>true</c> pause on fail.</param>
		[Conditional("UNITY_EDITOR"), Conditional("DEBUG_LEVEL_LOG"), Conditional("DEVELOPMENT_BUILD")]
		public static void Assert(bool condition, string assertString, bool pauseOnFail)
		{
		
			if (!condition)
			{
				Debug.LogError(string.Format("Assertion failed!\n{0}", assertString));
				
				if (pauseOnFail)
				{
					// Pauses the Editor after the current frame.
					Debug.Break();
				}
			}
		}
	}
}
