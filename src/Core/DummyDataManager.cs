/*
 * Supplies test player settings for attack and defence modes, plus a fixed starter card book. Each
 * public Load method takes one of two paths. When the singleton instance's matching file-name
 * field is set, it reads a settings container asset from Resources under AttackSettings/ or
 * DefendSettings/; otherwise it builds the settings in code. Player versions set Team.West and
 * enemy versions set Team.East, and the enemy file loaders work on an instantiated copy. Every
 * entry point is static but reads fields through instance, so the singleton must exist before any
 * call.
 */
using UnityEngine;
using Core.Settings;
using Core.Enums;
using System.Collections.Generic;

namespace Core
{
	public class DummyDataManager : PersistentSingleton<Core.DummyDataManager>
	{
		/// <summary>
		/// Asset name under Resources/DefendSettings, without the folder. When it is null or empty,
		/// both defender loaders build empty settings in code instead.
		/// </summary>
		public string DefendSettingsFileName;
		/// <summary>
		/// Asset name under Resources/AttackSettings, shared by the player and enemy attack
		/// loaders; null or empty selects the code-built settings.
		/// </summary>
		public string AttackSettingsFileName;

		/// <summary>
		/// Player side of attack mode. With no file set, it returns a West player named
		/// "PlayerWest" (team enum appended to "Player"), hero HeroLich_l, five level-1 entities
		/// and fourteen level-1 skills.
		/// </summary>
		public static PlayerAttackSettings LoadAttackerPlayerSettings()
		{
			// The file path wins whenever a name is set; if that asset is missing, the null from
			// the file loader is returned as is.
			if(instance.AttackSettingsFileName.IsNotNullOrEmpty())
				return LoadAttackerPlayerSettingsFromFile(instance.AttackSettingsFileName);

			var attackSettings = new PlayerAttackSettings();
			attackSettings.team = Team.West;
			attackSettings.playerName = "Player" + attackSettings.team;

			Debug.Log("Saving hero = HeroLich_l");
			attackSettings.heroId = "HeroLich_l";

			attackSettings.heroInventory = new HeroInventory();

			attackSettings.entitySettings = new List<EntitySettings>() {
				new EntitySettings() { entityCodeName = "HeroLich_l", level = 1 },
				new EntitySettings() { entityCodeName = "UndeadArcher_c", level = 1 },
				new EntitySettings() { entityCodeName = "Ogre_c", level = 1 },
				new EntitySettings() { entityCodeName = "Goblin_c", level = 1 },
				new EntitySettings() { entityCodeName = "Decoy_c", level = 1 },
			};
			// Rebuilds the lookup from the list assigned just above, so it must follow that
			// assignment and must be repeated if entitySettings changes.
			attackSettings.RefreshEntitySettingsDict();

			attackSettings.skillSettings = new List<SkillSettings>() {
				new SkillSettings() { skillCodeName = "SpawnGoblin_c", level = 1 },
				new SkillSettings() { skillCodeName = "SpawnUndeadArcher_c", level = 1 },
				new SkillSettings() { skillCodeName = "SpawnOgre_c", level = 1 },
				new SkillSettings() { skillCodeName = "MeteorShower", level = 1 },
				new SkillSettings() { skillCodeName = "AreaHeal", level = 1 },
				new SkillSettings() { skillCodeName = "LightingStorm", level = 1 },
				new SkillSettings() { skillCodeName = "Enpower", level = 1 },
				new SkillSettings() { skillCodeName = "MindControl", level = 1 },
				new SkillSettings() { skillCodeName = "Poison", level = 1 },
				new SkillSettings() { skillCodeName = "Haste", level = 1 },
				new SkillSettings() { skillCodeName = "Freeze", level = 1 },
				new SkillSettings() { skillCodeName = "Fear", level = 1 },
				new SkillSettings() { skillCodeName = "SpawnDecoy", level = 1 },
				new SkillSettings() { skillCodeName = "MagicBarier", level = 1 },
			};

			return attackSettings;
		}

		/// <summary>
		/// Enemy side of attack mode. With no file set, it returns an East player with empty entity
		/// and skill lists and no heroId set.
		/// </summary>
		public static PlayerAttackSettings LoadAttackerEnemyPlayerSettings()
		{
			if(instance.AttackSettingsFileName.IsNotNullOrEmpty())
				return LoadAttackerEnemyPlayerSettingsFromFile(instance.AttackSettingsFileName);

			var attackSettings = new PlayerAttackSettings();
			attackSettings.team = Team.East;
			attackSettings.playerName = "Player" + attackSettings.team;
			attackSettings.heroInventory = new HeroInventory();

			attackSettings.entitySettings = new List<EntitySettings>();
			attackSettings.RefreshEntitySettingsDict();

			attackSettings.skillSettings = new List<SkillSettings>();

			return attackSettings;
		}

		/// <summary>
		/// Player side of defence mode. With no file set, it returns a West player with no entities
		/// and no growables.
		/// </summary>
		public static PlayerDefendSettings LoadDefenderPlayerSettings()
		{
			if(instance.DefendSettingsFileName.IsNotNullOrEmpty())
				return LoadDefenderPlayerSettingsFromFile(instance.DefendSettingsFileName);

			var defendSettings = new PlayerDefendSettings();
			defendSettings.team = Team.West;
			defendSettings.playerName = "Player" + defendSettings.team;
			defendSettings.entities = new List<EntityInstance>();
			defendSettings.growables = new List<BuildableEnvironmentInstance>();
			
			return defendSettings;
		}

		/// <summary>
		/// Enemy side of defence mode, mirroring the player version but with Team.East; a
		/// file-based layout is flipped horizontally by its loader.
		/// </summary>
		public static PlayerDefendSettings LoadDefenderEnemyPlayerSettings()
		{
			if(instance.DefendSettingsFileName.IsNotNullOrEmpty())
				return LoadDefenderEnemyPlayerSettingsFromFile(instance.DefendSettingsFileName);

			var defendSettings = new PlayerDefendSettings();
			defendSettings.team = Team.East;
			defendSettings.playerName = "Player" + defendSettings.team;
			defendSettings.entities = new List<EntityInstance>();
			defendSettings.growables = new List<BuildableEnvironmentInstance>();

			return defendSettings;
		}

		/// <summary>
		/// Runs 23 fixed card names through the user's DB-change handler and returns user.Cards, so
		/// the result is that same dictionary after the calls, not a new one. The three hero cards
		/// pass 1 as the second argument and the other twenty pass 3.
		/// </summary>
		public static Dictionary<string, UserGameCard> GenerateUserCardBook(User user)
		{
			user.HandleCardExpChangeFromDB("HeroLich_lCard", 1, "Missing", true, true);
			user.HandleCardExpChangeFromDB("HeroShaman_lCard", 1, "Missing", true, true);
			user.HandleCardExpChangeFromDB("HeroDruid_lCard", 1, "Missing", true, true);
			user.HandleCardExpChangeFromDB("ElfArcher_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("ForestGolem_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("Lizardman_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("Satyr_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("GiantSpider_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("UndeadArcher_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("UndeadChampion_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("UndeadMace_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("GoblinSling_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("Ogre_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("Goblin_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("UndeadTower_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("SniperTower_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("Mortar_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("MainBase_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("BaracksGoblins_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("Wall_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("MeteorShower_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("AreaHeal_cCard", 3, "Missing", true, true);
			user.HandleCardExpChangeFromDB("LightingStorm_cCard", 3, "Missing", true, true);

			return user.Cards;
		}

		/// <summary>
		/// Logs an error and returns null when the asset is missing, is not a
		/// PlayerAttackSettingsContainer, or holds null attackSettings. Callers receive that null
		/// unchanged.
		/// </summary>
		private static PlayerAttackSettings LoadAttackerPlayerSettingsFromFile(string fileName)
		{
			var container = Resources.Load("AttackSettings/" + fileName, typeof(PlayerAttackSettingsContainer)) as PlayerAttackSettingsContainer;
			// The "as" cast yields null for a wrong asset type, so this one check covers both a
			// missing asset and a mistyped one.
			var attackSettings = container != null ? container.attackSettings : null;

			if (attackSettings == null)
			{
				Debug.LogError("No AttackSettings file found: " + fileName);
				return null;
			}

			// The team stored in the asset is overridden, so one asset can describe either side.
			attackSettings.team = Team.West;

			return attackSettings;
		}

		/// <summary>
		/// Loads the same attack asset as the player version, works on a copy of it and forces
		/// Team.East.
		/// </summary>
		private static PlayerAttackSettings LoadAttackerEnemyPlayerSettingsFromFile(string fileName)
		{
			var container = Resources.Load("AttackSettings/" + fileName, typeof(PlayerAttackSettingsContainer)) as PlayerAttackSettingsContainer;
			if (container != null)
				container = UnityEngine.Object.Instantiate(container);
			var attackSettings = container != null ? container.attackSettings : null;

			if (attackSettings == null)
			{
				Debug.LogError("No AttackSettings file found: " + fileName);
				return null;
			}

			attackSettings.team = Team.East;

			return attackSettings;
		}

		/// <summary>
		/// Returns the stored layout unchanged apart from forcing Team.West; it logs an error and
		/// returns null under the same conditions as the attack loader.
		/// </summary>
		private static PlayerDefendSettings LoadDefenderPlayerSettingsFromFile(string fileName)
		{
			var container = Resources.Load("DefendSettings/" + fileName, typeof(PlayerDefendSettingsContainer)) as PlayerDefendSettingsContainer;
			var defendSettings = container != null ? container.defendSettings : null;

			if (defendSettings == null)
			{
				Debug.LogError("No DefendSettings file found: " + fileName);
				return null;
			}

			defendSettings.team = Team.West;

			return defendSettings;
		}

		private static PlayerDefendSettings LoadDefenderEnemyPlayerSettingsFromFile(string fileName)
		{
			var container = Resources.Load("DefendSettings/" + fileName, typeof(PlayerDefendSettingsContainer)) as PlayerDefendSettingsContainer;
			if (container != null)
				container = UnityEngine.Object.Instantiate(container);
			var defendSettings = container != null ? container.defendSettings : null;

			if (defendSettings == null)
			{
				Debug.LogError("No DefendSettings file found: " + fileName);
				return null;
			}

			// Only positions of entities are mirrored; growables keep their stored coordinates.
			defendSettings.team = Team.East;
			// Each x is negated, so a unit at x = 4 is placed at x = -4. This changes a copy of the
			// loaded asset, so the shared asset keeps its original layout.
			foreach (var item in defendSettings.entities)
			{
				item.Position2D = new Vector2(-item.Position2D.x, item.Position2D.y);
			}

			return defendSettings;
		}

		/// <summary>
		/// Process-wide counter shared by all calls. The post-increment makes the first id end in
		/// _0, then _1, and so on.
		/// </summary>
		static int cardCounter = 0;
		private static string GenerateUniqueCardInstanceId()
		{
			// Joins the default string form of the current UTC time, an underscore and the
			// counter, so two calls landing on the same clock text still get different ids.
			return System.DateTime.UtcNow + "_" + cardCounter++;
		}

	}
}
