/*
 * Tests of the chat's AntiSpamFilter on fresh filters with the same arguments, fed timestamps in
 * seconds by hand so no clock is involved.
 */
using Core.Chat;
using Xunit;

namespace Game.Tests.Chat
{
	public class AntiSpamFilterTests
	{
		[Fact]
		public void MessagesInsideTheStackWindowStack()
		{
			var filter = new AntiSpamFilter(30f, 2f, 10f, 3);
			Assert.False(filter.ShouldStack(10f));
			Assert.True(filter.ShouldStack(11f));
			Assert.False(filter.ShouldStack(12.5f));
		}

		[Fact]
		public void ReachingTheLimitInsideAWindowBansAndStartsCountingAfresh()
		{
			var filter = new AntiSpamFilter(30f, 2f, 10f, 3);
			Assert.True(filter.Check(1f));
			Assert.True(filter.Check(2f));
			// The third Check, 2 s after the first, is refused and sets the ban; once IsBanned is
			// cleared, 4 s and 5 s pass again, so the count restarted at the ban.
			Assert.False(filter.Check(3f));
			Assert.True(filter.IsBanned);
			filter.IsBanned = false;
			Assert.True(filter.Check(4f));
			Assert.True(filter.Check(5f));
		}

		[Fact]
		public void ANewLimitWindowResetsTheCount()
		{
			var filter = new AntiSpamFilter(30f, 2f, 10f, 3);
			Assert.True(filter.Check(1f));
			Assert.True(filter.Check(2f));
			Assert.True(filter.Check(12f));
			Assert.True(filter.Check(13f));
			Assert.False(filter.IsBanned);
		}
	}
}
