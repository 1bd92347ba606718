// Evolve a card: the card window's Evolve button, as the base's GUI binds it to the window, can't be pressed while
// the card lacks the experience its evolve costs.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.Jobs.Base
{
	[Collection("Unity stand-in")]
	public class EvolveButtonTests : IDisposable
	{
		readonly JobSession session = new JobSession();

		public void Dispose()
		{
			session.Frames();
			session.Dispose();
		}

		[Fact]
		public void TheEvolveButtonOfACardShortOfExperienceDoesNothing()
		{
			BaseView.PastTheHatchHint(session);
			GUIBuildCardInfoEvolveCompareCardPurchase window = GUIBuild.instance.CardPreviewAndUpgradeWindows.CardInfoEvolveCompareCardPurchase;
			GUIBuild.instance.MainMenu.CardsButtonOnClick();
			GUIBuild.instance.Cards.OnDefenceTabClick();
			session.Frames();
			// Empty slots and slots with no linked card are skipped; if no UndeadTower_cCard shows
			// in the defence tab, Find returns null and the next line throws.
			CollectionCard tower = Array.Find(GUIBuild.instance.cardList.GetComponentsInChildren<CollectionCard>(), c => c.linkedCard != null && !c.isEmpty && c.linkedCard.Card.codeName == "UndeadTower_cCard");
			// Precondition: the card can't be upgraded, so the click below meets the
			// short-of-experience case.
			Assert.False(tower.linkedCard.CanUpgrade());
			tower.CardOnClick();
			tower.LevelUpOnClick();
			Assert.True(session.Start.RunUntil(() => window.IsVisible, 30 * 10), "the card window was not shown");

			GameObject evolve = window.transform.Find("Stats/Buttons/EvolveButton").gameObject;
			// Going through Unity's event system rather than calling the handler lets the Button's
			// own interactable check decide whether its onClick runs.
			ExecuteEvents.Execute(evolve, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
			session.Frames();

			// Nothing was sent, the card keeps its code name and the window stays open.
			Assert.Null(session.Sent("EvolveUserGameCard"));
			Assert.Equal("UndeadTower_cCard", User.LocalUser.Cards["UndeadTower"].CodeName);
			Assert.True(window.IsVisible);
		}
	}
}
