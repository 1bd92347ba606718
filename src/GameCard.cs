using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Core.Enums;
using Core.InitData;
using InGameModels.Entity.Additionals;
using Foundation;
using Newtonsoft.Json;

/// <summary>
/// A card of the init data: one rarity of a unit, building, spell, hero, main base or hero item.
/// Its code name is "Base_RCard" (base name, rarity letter); targetCodeName names the entity the
/// card puts in play. The card's statistics for the card screens (GetStatistic) are read from its
/// entity, its skill (the spawn skill of a unit, the spell of a spell card) or its item, at the
/// card's first level.
/// </summary>
[Serializable]
public class GameCard : Card
{
	/// <summary>
	/// Cards of the same rarity can be compared as categories of a GameCard.
	/// </summary>
	public static class GameCardCategory
	{
		public const CardCategory Hero = global::GameCardCategory.Hero;
	}

	private static GameCard goldGameCard;
	private static GameCard gemsGameCard;
	private static GameCard expGameCard;

	public CardCategory category = CardCategory.None;

	/// <summary>
	/// Code name of the entity the card puts in play (empty for spells and items).
	/// </summary>
	public string targetCodeName;

	/// <summary>
	/// Rarity from which the card can drop from chests.
	/// </summary>
	public Rarity requiredDropRarity;

	/// <summary>
	/// Package (art and lookup) name; empty means the base code name.
	/// </summary>
	public string packageName;

	/// <summary>
	/// Reward cards standing for gold, gems and player experience.
	/// </summary>
	[JsonIgnore]
	public static GameCard GoldGameCard
	{
		get { return goldGameCard ?? (goldGameCard = CreateCurrencyCard("Gold")); }
	}

	[JsonIgnore]
	public static GameCard GemsGameCard
	{
		get { return gemsGameCard ?? (gemsGameCard = CreateCurrencyCard("Gem")); }
	}

	[JsonIgnore]
	public static GameCard ExpGameCard
	{
		get { return expGameCard ?? (expGameCard = CreateCurrencyCard("Exp")); }
	}

	[JsonIgnore]
	public override CardClassType ClassType
	{
		get { return CardClassType.GameCard; }
	}

	[JsonIgnore]
	public string PackageName
	{
		get { return string.IsNullOrEmpty(packageName) ? BaseCodeName : packageName; }
	}

	/// <summary>
	/// The entity the card puts in play; null for spells, items and other cards without one.
	/// </summary>
	[JsonIgnore]
	public EntityInitData EntityInitData
	{
		get
		{
			if (category == CardCategory.Spell || category == CardCategory.InventoryItem || category == CardCategory.None)
			{
				return null;
			}
			if (string.IsNullOrEmpty(targetCodeName) || InitDataManager.instance == null)
			{
				return null;
			}
			return InitDataManager.instance.GetUnitData(targetCodeName, false);
		}
	}

	/// <summary>
	/// The item of a hero item card; null for other cards.
	/// </summary>
	[JsonIgnore]
	public InventoryItemInitData InventoryItemInitData
	{
		get
		{
			if (category != CardCategory.InventoryItem || InitDataManager.instance == null)
			{
				return null;
			}
			return InitDataManager.instance.FindInventoryItem(CardToSimpleCodeName(codeName));
		}
	}

	/// <summary>
	/// The skill the card is played with: a unit's spawn skill or a spell; null otherwise.
	/// </summary>
	[JsonIgnore]
	public SkillInitData SkillInitData
	{
		get
		{
			if (InitDataManager.instance == null)
			{
				return null;
			}
			switch (category)
			{
				case CardCategory.Unit:
					return InitDataManager.instance.GetSkillData(CardToSkillCodeName(codeName), false);
				case CardCategory.Spell:
					return InitDataManager.instance.GetSkillData(CardToSimpleCodeName(codeName), false);
				default:
					return null;
			}
		}
	}

	/// <summary>
	/// A hero has its active skill second in its skill list.
	/// </summary>
	public bool HasHeroSkill()
	{
		return HeroSkillCodeName(1) != null;
	}

	/// <summary>
	/// A hero has its passive skill third in its skill list.
	/// </summary>
	public bool HasHeroPassiveSkill()
	{
		return HeroSkillCodeName(2) != null;
	}

	/// <summary>
	/// Code name of the card of the same base at the next higher rarity there is; null when this
	/// is the highest.
	/// </summary>
	public string NextLevelCardName()
	{
		if (InitDataManager.instance == null)
		{
			return null;
		}
		GameCard next = null;
		foreach (GameCard card in InitDataManager.instance.GameCards)
		{
			if (card == null || card.rarity <= rarity || card.BaseCodeName != BaseCodeName)
			{
				continue;
			}
			if (next == null || card.rarity < next.rarity)
			{
				next = card;
			}
		}
		return next != null ? next.codeName : null;
	}

	/// <summary>
	/// The card's value of a statistic for the card screens, or an unavailable statistic when the
	/// card has none. Percent statistics are fractions (0.25 for 25%); the range is a whole number
	/// of units, or "Melee" for melee attackers.
	/// </summary>
	public GUIStatistic GetStatistic(CardStatisticType type)
	{
		object value = GetStatisticValue(type);
		return value != null ? new GUIStatistic(value) : new GUIStatistic();
	}

	private object GetStatisticValue(CardStatisticType type)
	{
		EntityInitData entity = EntityInitData;
		AttackerInitData attacker = entity as AttackerInitData;
		AttackInitData firstAttack = attacker != null && attacker.attackAvailables != null && attacker.attackAvailables.Count > 0 ? attacker.attackAvailables[0] : null;
		MoverInitData mover = entity as MoverInitData;
		SkillInitData skill = SkillInitData;

		switch (type)
		{
			case CardStatisticType.Health:
				return entity != null ? FirstValue(entity.life) : null;

			case CardStatisticType.Mana:
				return skill != null ? FirstValue(skill.usageCost) : null;


			case CardStatisticType.Count:
			{
				float? count = category == CardCategory.Unit ? SkillValue(skill, SkillInputType.EntityCount) : null;
				return count.HasValue ? (object)(int)count.Value : null;
			}

			case CardStatisticType.Range:
			{
				float? range = firstAttack != null ? FirstValue(firstAttack.range) : null;
				if (!range.HasValue)
				{
					return null;
				}
				bool melee = entity.entityCategories != null && entity.entityCategories.Contains(EntityCategory.Melee);
				return melee ? "Melee" : Math.Round(range.Value).ToString(CultureInfo.InvariantCulture);
			}

			case CardStatisticType.Damage:
				return firstAttack != null ? FirstValue(firstAttack.attack) : (category == CardCategory.Spell ? SkillValue(skill, SkillInputType.Damage) : null);

			case CardStatisticType.SpellDamage:
				return category == CardCategory.Spell ? SkillValue(skill, SkillInputType.Damage) : null;

			case CardStatisticType.DamagePerSecond:
			{
				float? attack = firstAttack != null ? FirstValue(firstAttack.attack) : null;
				float? speed = firstAttack != null ? FirstValue(firstAttack.attackSpeed) : null;
				return attack.HasValue && speed.HasValue ? (object)(attack.Value * speed.Value) : null;
			}

			case CardStatisticType.AttackSpeed:
				return firstAttack != null ? FirstValue(firstAttack.attackSpeed) : null;

			case CardStatisticType.PreferredTarget:
			{
				if (attacker == null || attacker.prioritizedTargetCategories == null || attacker.prioritizedTargetCategories.Count == 0)
				{
					return null;
				}
				return string.Join(", ", attacker.prioritizedTargetCategories.Select(c => c.ToString()).ToArray());
			}

			case CardStatisticType.AreaOfEffect:
				return SkillValue(skill, SkillInputType.ExplosionRange);

			case CardStatisticType.HealingRate:
			{
				if (category == CardCategory.Spell)
				{
					return SkillValue(skill, SkillInputType.Heal);
				}
				float? regen = entity != null ? FirstValue(entity.lifeRegen) : null;
				return regen.HasValue && regen.Value > 0f ? regen : null;
			}

			case CardStatisticType.MovementSpeed:
				return mover != null ? FirstValue(mover.moveSpeed) : null;

			case CardStatisticType.SkillDuration:
				return category == CardCategory.Spell ? SkillValue(skill, SkillInputType.WorkTime) : null;

			case CardStatisticType.Description:
			{
				string text = LocalizationService.Instance.Get(AnyToDescriptionLocalizationKey(codeName), null);
				return string.IsNullOrEmpty(text) ? null : text;
			}

			case CardStatisticType.HeroDMGPercBonus:
				return ItemBonus(InventoryItemBonusType.HeroDMGPercBonus);
			case CardStatisticType.HeroHPPercBonus:
				return ItemBonus(InventoryItemBonusType.HeroHPPercBonus);
			case CardStatisticType.UnitsDMGPercBonus:
				return ItemBonus(InventoryItemBonusType.UnitsDMGPercBonus);
			case CardStatisticType.UnitsHPPercBonus:
				return ItemBonus(InventoryItemBonusType.UnitsHPPercBonus);

			case CardStatisticType.HeroSkillBoostStrength:
				return NonZero(SkillValue(HeroSkill(1), SkillInputType.BoostStrength));
			case CardStatisticType.HeroSkillHeal:
				return NonZero(SkillValue(HeroSkill(1), SkillInputType.Heal));
			case CardStatisticType.HeroSkillDuration:
				return SkillValue(HeroSkill(1), SkillInputType.WorkTime);
			case CardStatisticType.HeroSkillCooldown:
			{
				SkillInitData heroSkill = HeroSkill(1);
				return heroSkill != null ? FirstValue(heroSkill.coolDown) : null;
			}

			case CardStatisticType.HeroPassiveSkillDmgForUnits:
				return NonZero(SkillValue(HeroSkill(2), SkillInputType.HeroPassiveDmgBonus));
			case CardStatisticType.HeroPassiveSkillASForUnits:
				return NonZero(SkillValue(HeroSkill(2), SkillInputType.HeroPassiveASBonus));
			case CardStatisticType.HeroPassiveSkillHPForUnits:
				return NonZero(SkillValue(HeroSkill(2), SkillInputType.HeroPassiveHPBonus));
			case CardStatisticType.HeroPassiveSkillRangeForUnits:
				return NonZero(SkillValue(HeroSkill(2), SkillInputType.HeroPassiveRangeBonus));

			default:
				return null;
		}
	}

	private string HeroSkillCodeName(int index)
	{
		if (category != CardCategory.Hero)
		{
			return null;
		}
		AttackerInitData hero = EntityInitData as AttackerInitData;
		if (hero == null || hero.skillsCodeNames == null || hero.skillsCodeNames.Count <= index || string.IsNullOrEmpty(hero.skillsCodeNames[index]))
		{
			return null;
		}
		return hero.skillsCodeNames[index];
	}

	private SkillInitData HeroSkill(int index)
	{
		string skillCodeName = HeroSkillCodeName(index);
		return skillCodeName != null ? InitDataManager.instance.GetSkillData(skillCodeName, false) : null;
	}

	private object ItemBonus(InventoryItemBonusType bonusType)
	{
		InventoryItemInitData item = InventoryItemInitData;
		return item != null && item.bonusType == bonusType ? (object)item.bonus : null;
	}

	private static float? FirstValue(List<float> values)
	{
		return values != null && values.Count > 0 ? values[0] : (float?)null;
	}

	private static float? NonZero(float? value)
	{
		return value.HasValue && value.Value == 0f ? null : value;
	}

	/// <summary>
	/// The skill input's first-level value as a number; null without the input or when it is not
	/// a plain number.
	/// </summary>
	private static float? SkillValue(SkillInitData skill, SkillInputType type)
	{
		string text;
		if (skill == null || !skill.TryGetScriptableVal(type, 0, out text))
		{
			return null;
		}
		float value;
		return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : (float?)null;
	}

	private static GameCard CreateCurrencyCard(string name)
	{
		return new GameCard
		{
			codeName = SimpleToCardCodeName(name),
			packageName = name,
			rarity = Rarity.Common,
			requiredDropRarity = Rarity.Common,
			category = CardCategory.None
		};
	}
}
