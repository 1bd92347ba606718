using System;
using Game.Tests.Jobs.Base;
using Xunit;
namespace Game.Tests.Jobs.Economy
{
	[Collection("Unity stand-in")]
	public class ZzProbe
	{
		[Fact]
		public void Run()
		{
			using (var s = new JobSession())
			{
				BaseView.Reach(s);
				Console.WriteLine("PROBE base " + (UserChestGameplayManager.instance.CurrentBaseView != null) + " chestHall " + (ChestAndHeroHall.instance != null) + " heroGroup " + (ChestAndHeroHall.instance != null && ChestAndHeroHall.instance.heroGroup != null) + " growable " + (GrowableSpawnManager.instance != null) + " buildviews " + Core.BuildManager.instance.BuildViewList.Count);
			}
		}
	}
}
