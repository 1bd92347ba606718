// The player's base as the program's start shows it (Host.GameStart.IsAtBaseView), for the jobs that start there.
using Host;
using Xunit;

namespace Game.Tests.Jobs.Base
{
	public static class BaseView
	{
		public static void Reach(JobSession session)
		{
			Reach(session.Start);
		}

		public static void Reach(GameStart start)
		{
			Assert.True(start.RunUntil(() => GameStart.IsAtBaseView, 30 * 60 * 5), "base view not reached, state " + GameStart.CurrentState);
		}
	}
}
