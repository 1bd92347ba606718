/*
 * Base for all skills. Init loads the skill's static data by code name, sets its level, cost and
 * cooldown, and builds an input lookup that CalcStr evaluates through the shared expression
 * interpreter. Activate runs the subclass's ActivateInternal; only on success does it raise the
 * instance and static events and stamp the activation time. CooldownLeft combines that time with
 * the latest activation of any player-usable non-star skill, so such skills share a short global
 * cast cooldown.
 */
using System;
using System.Collections.Generic;
using Core.Enums;
using Core.InGameControllers;
using Core.InitData;
using ZenleRix.ExpressionCalculator;
using UnityEngine;

namespace Core.InGameModels.Skills
{
	public abstract class Skill : MonoBehaviour
	{
		public const float globalCastCooldown = 0.5f;
		/// <summary>
		/// Each initialized skill takes the next GlobalID in creation order, and the first one gets
		/// 0.
		/// </summary>
		private static int idCounter = 0;

		public event Action<Vector3?, Skill> onActivate;

		public static event Action<Skill> onAnySkillActivate;

		/// <summary>
		/// Only player-usable non-star skills set this, on activation, and CooldownLeft reads it.
		/// </summary>
		public static float LastAnyActivationByPlayer { get; private set; }

		public string SkillName { get; private set; }
		public string SkillCodeName { get; private set; }
		public SkillInterpretationData InterpreterData { get; private set; }
		public List<SkillInput> SkillInputs { get; private set; }
		public Dictionary<SkillInputType, string> SkillInputsDict { get; private set; }
		public DamageType DamageType { get; private set; }
		public string Description { get; set; }

		public int PrecomputedHashCode { get; private set; }

		public bool CanBeCasted
		{
			get { return CooldownLeft <= 0f; }
		}

		public float CooldownLeft
		{
			get
			{
				// After another player skill is used, a skill whose own cooldown has expired
				// still waits out the shared global cast cooldown.
				if (IsUsableByPlayer && LastAnyActivationByPlayer > LastActivationTime && CoolDown + LastActivationTime < Time.time)
				{
					// Example: CoolDown 10, own last use at 0, another player skill at 10.8 and
					// time 11. The own cooldown ended at 10, so this returns 10.8 + 0.5 - 11 =
					// 0.3.
					return (LastAnyActivationByPlayer + globalCastCooldown) - Time.time;
				}
				else
				{
					return (LastActivationTime + CoolDown) - Time.time;
				}
			}
		}

		public float CooldownLeftProgress
		{
			get
			{
				if (CoolDown == 0)
				{
					return 0;
				}
				// The result is not clamped: 3 s left of a 10 s cooldown gives 0.3, and the value
				// turns negative once the skill is ready.
				return CooldownLeft / CoolDown;
			}
		}

		public bool IsUsableByPlayer { get; set; }
		public Player Player => Owner.Player;
		public SkillOwner Owner { get; set; }
		public int OwnerListSkillId { get; set; }
		public float CoolDown { get; set; }
		public float UsageCost { get; set; }
		public float LastActivationTime { get; set; }
		public SkillCategory Category { get; private set; }
		public SkillUsageType UsageType { get; private set; }
		public virtual Transform AreaTargetMarker
		{
			get { return null; }
		}

		public int Level { get; private set; }
		public string PackageName { get; private set; }
		public Rarity Rarity { get; private set; }

		public int GlobalID { get; private set; }

		public virtual bool CanSummonAnywhere
		{
			get { return false; }
		}

		public virtual IEnumerable<Vector3> SummonPos
		{
			get { return null; }
		}


		public virtual void Init(SkillOwner owner, string skillCodeName, int level, int ownerListSkillId)
		{
			// The id is assigned before the data lookup, so even a skill with an unknown code name
			// takes one.
			GlobalID = idCounter++;
			SkillCodeName = skillCodeName;
			Owner = owner;
			OwnerListSkillId = ownerListSkillId;

			SkillInitData skillData = PersistentSingleton<InitDataManager>.instance.GetSkillData(SkillCodeName);
			if (skillData == null)
			{
				Debug.LogError("Unkown skill code name " + SkillCodeName);
				// On unknown data, the remaining properties keep their defaults and PostInitialize
				// is not called.
				return;
			}

			PackageName = skillData.packageName;
			Rarity = skillData.rarity;
			SkillName = skillData.skillName;
			IsUsableByPlayer = skillData.isPlayerUsable;
			SkillInputs = skillData.skillInputs;
			Level = level;
			InterpreterData = new SkillInterpretationData(this);
			// InterpreterData and the input lookup are ready from here on, so subclass Init
			// overrides can call CalcStr after this base call.
			RefreshSkillInputsDict();

			Category = skillData.category;
			UsageType = skillData.usageType;
			DamageType = skillData.damageType;
			LastActivationTime = -CoolDown;
			UsageCost = skillData.usageCost[Level - 1];
			Description = skillData.description;
			// Player star skills take the level's cooldown from the data. Other player-usable
			// skills get the 0.5 s global value, and skills the player cannot use take the level's
			// cooldown.
			if (IsUsableByPlayer && skillData.category == SkillCategory.PlayerStarSkill)
			{
				CoolDown = skillData.coolDown[Level - 1];
			}
			else
			{
				CoolDown = IsUsableByPlayer ? globalCastCooldown : skillData.coolDown[Level - 1];
			}


			// The value depends only on the concrete type, so every instance of one skill class
			// shares it.
			PrecomputedHashCode = GetType().GetHashCode();

			PostInitialize();
		}

		public virtual void PostInitialize()
		{

		}

		public bool Activate(Vector3? pos = null)
		{
			// When a subclass returns false, no event fires and the activation time stays
			// unchanged.
			bool activate = ActivateInternal(pos);
			if (activate)
			{
				onActivate?.Invoke(pos, this);
				PostActivateInternal();
			}

			return activate;
		}

		public bool HasScriptableValue(SkillInputType type)
		{
			return SkillInputsDict.ContainsKey(type);
		}
		public string GetScriptableValue(SkillInputType type, bool isOptional = false)
		{
			if (!SkillInputsDict.TryGetValue(type, out string value))
			{
				if (!isOptional)
				{
					Debug.LogWarning("No input " + type + " in skill " + SkillCodeName);
				}

				// A missing input yields "0", so callers that evaluate it still get a number.
				return "0";
			}

			return value;
		}

		public float CalcStr(string str, int splitId)
		{
			if (str.IsNullOrEmpty())
			{
				return 0;
			}

			// A splitId of -1 or lower evaluates the whole string. Otherwise the method picks that
			// ';'-separated part: "10;20;30" with splitId 1 evaluates "20". A list that is too
			// short logs an error and gives 0.
			if (splitId > -1)
			{
				string[] parts = str.Split(';');
				if (parts.Length <= splitId)
				{
					Debug.LogError("Missing split level " + splitId + " in " + str);
					return 0;
				}

				str = parts[splitId];
			}

			float final = SkillManager.Interpreter.Calculate(str, InterpreterData);
			return final;
		}

		public float CalcStr(string str)
		{
			float final = SkillManager.Interpreter.Calculate(str, InterpreterData);
			return final;
		}

		public float CalcStr(string str, Skill skill)
		{
			float final = SkillManager.Interpreter.Calculate(str, skill.InterpreterData);
			return final;
		}


		public virtual Vector3 AutoAIMPos()
		{
			Debug.LogWarning("Not supported auto-aim by this skill: " + SkillCodeName);
			return Owner.Trans.position;
		}

		public static float EsitmateSkillDmgPerCast(SkillInitData skillInitData)
		{
			// An explosion range above 1 multiplies the estimate, and the named skills double it
			// again. For example, range 3 with a damage value of 50 gives 150.
			float mult = 1f;
			float EstimatedDamage = 0f;
			try
			{
				if (skillInitData.TryGetScriptableVal(SkillInputType.ExplosionRange, 0, out string explosionRange))
				{
					float expRange = float.Parse(explosionRange);
					mult = expRange > 1 ? expRange : 1f;
				}

				if (skillInitData.skillCodeName.Contains("MeteorShower") || skillInitData.skillCodeName.Contains("Poison"))
				{
					mult *= 2f;
				}

				foreach (SkillInput sInput in skillInitData.skillInputs)
				{
					if (sInput.type == SkillInputType.Damage)
					{
						EstimatedDamage += float.Parse(skillInitData.GetScriptableVal(SkillInputType.Damage)) * mult;
					}

					if (sInput.type == SkillInputType.Heal)
					{
						// Heal counts negatively and lowers the estimate.
						EstimatedDamage += -float.Parse(skillInitData.GetScriptableVal(SkillInputType.Heal)) * mult;
					}
				}
			}
			catch (Exception e)
			{
				// A parse failure is logged, and the method returns whatever had been summed
				// before it.
				Debug.LogError("Unable to estimate {0} because of error: {1}".SetArgs(skillInitData.skillCodeName, e));
			}

			return EstimatedDamage;
		}

		protected virtual bool ActivateInternal(Vector3? pos)
		{
			return true;
		}

		private void PostActivateInternal()
		{
			// The static event fires before LastActivationTime is updated, so its handlers still
			// see the previous time.
			onAnySkillActivate?.Invoke(this);
			LastActivationTime = Time.time;
			if (IsUsableByPlayer && Category != SkillCategory.PlayerStarSkill)
			{
				LastAnyActivationByPlayer = Time.time;
			}
		}

		private void RefreshSkillInputsDict()
		{
			SkillInputsDict = new Dictionary<SkillInputType, string>();
			foreach (SkillInput input in SkillInputs)
			{
				// If an input type repeats, the last value wins.
				SkillInputsDict[input.type] = input.input;
			}
		}
	}

	[Serializable]
	public class SkillInput
	{
		public SkillInputType type;
		public string input;
	}
}
