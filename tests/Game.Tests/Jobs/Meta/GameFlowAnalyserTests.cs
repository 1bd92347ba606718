// Game flow timing: a flow point opened and then ended becomes one step from its start to its end time.
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Meta
{
	[Collection("Unity stand-in")]
	public class GameFlowAnalyserTests
	{
		[Fact]
		public void AnEndedFlowPointBecomesAStepFromItsStartToItsEnd()
		{
			GameFlowAnalyser.RegisterFlowPoint("Test flow");
			float start = GameFlowAnalyser.OpenFlows["Test flow"];
			StandIn.Frame();
			GameFlowAnalyser.RegisterEndFlowPoint("Test flow");

			Assert.False(GameFlowAnalyser.OpenFlows.ContainsKey("Test flow"));
			GameFlowAnalyser.GameFlowStep step = GameFlowAnalyser.FlowSteps.Last(s => s.label == "Test flow");
			Assert.Equal(start, step.start);
			Assert.True(step.end > step.start);
		}
	}
}
