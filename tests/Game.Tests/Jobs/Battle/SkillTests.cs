// The battle's skills: a spell card as the HUD plays it (Player.TryUseSkill -> SkillInputController.Capture, then the
// chosen point -> Player.UseSkill), and the summon skill (SpawnEntity) with its cooldown, in a running PvP battle.
using System;
using System.Linq;
using Core.InGameModels;
using Core.InGameModels.Skills;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs.Battle
{
	/// <summary>
	/// Each test builds its own session, whose constructor starts a PvP attack so the local player
	/// is the attacker; the first spell card is aimed, cancelled and placed at offsets from the
	/// hero, while the goblin spawn card is activated directly, without the HUD's capture.
	/// </summary>
	[Collection("Unity stand-in")]
	public class SkillTests : IDisposable
	{
		readonly JobSession session = new JobSession();
		readonly PlayerAttacker attacker;

		public SkillTests()
		{
			PvpBattle.Attack(session);
			// The cast holds because the attack makes the local player the attacking side.
			attacker = (PlayerAttacker)Player.LocalPlayer;
		}

		public void Dispose()
		{
			session.Dispose();
		}

		[Fact]
		public void ACardIsAimedUntilCancelledAndNeedsItsManaCost()
		{
			Skill card = attacker.SpellCards[0];
			Skill cancelled = null;
			attacker.onSkillCancel += s => cancelled = s;

			Assert.True(attacker.TryUseSkill(card));
			Assert.True(SkillInputController.IsCapturing);
			Assert.Same(card, SkillInputController.instance.TargetSkill);
			attacker.CancelSkill();
			Assert.False(SkillInputController.IsCapturing);
			Assert.Same(card, cancelled);

			// Leaves half a mana below the cost: with 10 mana and cost 4 it removes 6.5, leaving
			// 3.5, so the try is refused before any capture.
			attacker.RemoveMana(attacker.Mana - card.UsageCost + 0.5f);
			Assert.False(attacker.TryUseSkill(card));
			Assert.False(SkillInputController.IsCapturing);
		}

		[Fact]
		public void ASummonBeyondTenUnitsOfTheHeroIsRefusedFreeAndOneInReachCostsItsMana()
		{
			Skill card = attacker.SpellCards[0];
			float mana = attacker.Mana;
			bool? cast = null;

			// Twelve units from the hero is beyond the ten-unit reach, so the callback reports
			// false and no mana is taken.
			attacker.UseSkill(card, attacker.Hero.Position + new Vector3(0f, 0f, 12f), (s, ok) => cast = ok);
			Assert.False(cast);
			Assert.Equal(mana, attacker.Mana);

			attacker.UseSkill(card, attacker.Hero.Position + new Vector3(3f, 0f, 0f));
			// The expected charge is the cost truncated to an int: a 3.7 cost expects 3 less mana.
			Assert.Equal(mana - (int)card.UsageCost, attacker.Mana);
		}

		[Fact]
		public void ASpawnSkillSummonsItsUnitsForItsOwnerAndWaitsItsCooldown()
		{
			Skill card = attacker.SpellCards.First(s => s.SkillCodeName == "SpawnGoblin_c");
			int before = attacker.Entities.Count;

			Assert.True(card.Activate(attacker.Hero.Position + new Vector3(4f, 0f, 0f)));
			// One second of frames must cover both the three goblins appearing and the cooldown
			// ending.
			Assert.False(attacker.CanUseSkill(card));
			session.Wait(1f);

			// Skipping the earlier count relies on new entities being appended at the end of the
			// list.
			Entity[] goblins = attacker.Entities.Skip(before).ToArray();
			Assert.Equal(3, goblins.Length);
			Assert.All(goblins, g => Assert.Equal("Goblin_c", g.InitData.entityCodeName));
			Assert.All(goblins, g => Assert.Equal(attacker.Team, g.Team));
			Assert.True(attacker.CanUseSkill(card));
		}
	}
}
