using Xunit;

namespace Game.Tests
{
	/// <summary>Tests that drive the Unity stand-in share its static state, so they run one at a time.</summary>
	[CollectionDefinition("Unity stand-in", DisableParallelization = true)]
	public class EngineCollection
	{
	}
}
