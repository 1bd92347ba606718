using UnityEngine;
using System.Collections.Generic;
using Core.Enums;
using Core.Delegates;
using Core.InitData;
using Core.Settings;
using Core.InGameModels;
using Core.InGameModels.Statistics;
using Core.InGameModels.Skills;
using Core.InGameControllers;
using Core;

namespace Core.InGameModels
{
	/// <summary>
	/// Data class describing an in game hero
	/// </summary>
	public class Hero : Mover
	{
		#region Inspector
		public AnimationCurve targetingAnimationBounceX;
		public AnimationCurve targetingAnimationBounceZ;
		#endregion

		/// <summary>
		/// Guards the one-time sorting of skills into AI groups; cleared in Reset so a reused hero
		/// rebuilds its lists.
		/// </summary>
		bool aiDataInited;

		/// <summary>
		/// Filled only when bot control is first switched on; the shown code never adds to it.
		/// </summary>
		LinkedList<ScriptableSkill> summon = new LinkedList<ScriptableSkill>();
		LinkedList<ScriptableSkill> cast = new LinkedList<ScriptableSkill>();
		

		public Hero()
			: base()
		{
			
		}

		/// <summary>
		/// Defines the range in which units are spawned around the castle
		/// </summary>
		public const float unitsSpawnRange = 10f;

		LinkedList<SummonSkillUsage> summonSkillUsages = new LinkedList<SummonSkillUsage>();

		public LinkedList<SummonSkillUsage> SummonSkillUsages
		{
			get { return summonSkillUsages; }
		}
	
		public LinkedList<ScriptableSkill> CastSkills
		{
			get { return cast; }
		}
		
		/// <summary>
		/// this should NEVER be set to true before the object is fully initialized, which happens after a few frames.
		/// </summary>
		bool isControledByBot;
        public bool IsControledByBot
        {
            get
            {
                return isControledByBot;
            }
            private set
            {
                isControledByBot = value;
                // Skills are sorted only once per life: turning bot control off and on again keeps
                // the lists built the first time, so changes to the player's skills after that are
                // not picked up until Reset.
                if (value && !aiDataInited)
                {//生成AI使用的数据
                    List<Skill> skills = Player.CalcSkillsToUse(true, true);

                    //遍历现有技能 把AI使用技能分类 
                    foreach (Skill skill in skills)
                    {
                        // Attack skills join the cast list only when the player could use them
                        // directly; casted skills below join regardless of that flag.
                        if (skill.Category == SkillCategory.Attack && skill.IsUsableByPlayer)
                        {
                            ScriptableSkill scSkill = skill as ScriptableSkill;
                            if (scSkill != null)
                            {
                                cast.AddLast(scSkill);
                            }
                        }

                        if (skill.Category == SkillCategory.Casted)
                        {
                            ScriptableSkill scSkill = skill as ScriptableSkill;
                            if (scSkill != null)
                            {
                                cast.AddLast(scSkill);
                            }
                        }

                        // A summon skill that is not a SpawnEntity is logged and left out, so it
                        // is never chosen by GetBestSummonSkill.
                        if (skill.Category == SkillCategory.Summon)
                        {
                            Core.InGameModels.Skills.ScriptableSkills.SpawnEntity spawnSkill = skill as Core.InGameModels.Skills.ScriptableSkills.SpawnEntity;
                            if (spawnSkill != null)
                            {
                                // Each summon usage carries the target categories its spawned
                                // entity prefers, looked up by the entity's code name.
                                summonSkillUsages.AddLast(new SummonSkillUsage(spawnSkill, PersistentSingleton<Core.InitData.InitDataManager>.instance.PrioritizedTargetCategory(spawnSkill.EntityToSpawnCodeName).ToCategories()));
                            }
                            else
                            {
                                Debug.LogError("Skill is a summon skill but not of type SpawnEntity");
                            }
                        }
                    }

                    aiDataInited = true;
                }
            }
        }

        /// <summary>
		/// Reference to the hero's view
		/// </summary>
		public HeroView HeroView { get; protected set; }

		/// <summary>
		/// Returns true if the hero should be able to attack (initiate an attack on another entity)
		/// It can be false if the entity is dead or if is in an incompatible state.
		/// </summary>
		public sealed override bool CanAttack { get { return !SkillInputController.IsCapturing && base.CanAttack;} }
		
		/// <summary>
		/// Returns true if the hero should be able to move (initiate an movement)
		/// It can be false if the entity is dead or if is in an incompatible state.
		/// </summary>
		public override bool CanMove { get { return !SkillInputController.IsCapturing && base.CanMove; } }

		public float SpellDamagePercBonus { get { return 0f; } }

		public HeroInitData HeroInitData { get; private set; }

		public override void Init(EntityInitData initData, EntitySettings settings)
		{
			base.Init(initData, settings);
			HeroInitData = initData as HeroInitData;
		}
		
		/// <summary>
		/// Returns the most efficient summon skill for the currently available enemies.
		/// </summary>
		/// <param name="orderedSamplesEnemies"></param>
		/// <returns>null if none of the summon skills is efficient for the given enemies</returns>
		public SummonSkillUsage GetBestSummonSkill(List<Entity> orderedSamplesEnemies)
		{
			SummonSkillUsage selectedSkill = null;
			// Enemies are tried in the given order; the first enemy that any usable summon answers
			// decides the result.
			for(int i=0; i<orderedSamplesEnemies.Count; ++i)
			{
				foreach(SummonSkillUsage newSkillCandidate in summonSkillUsages)
				{
					// Later matches overwrite earlier ones, so for a given enemy the last matching
					// skill in list order wins.
					if (newSkillCandidate.ShouldBeUsed(orderedSamplesEnemies[i].EntityCategories) && Player.CanUseSkill(newSkillCandidate.skill))
					{
						selectedSkill = newSkillCandidate;
					}
				}
				// Stops at the first enemy with a match; with an empty enemy list or no match,
				// null is returned.
				if (selectedSkill != null) break;
			}
			return selectedSkill;
		}
		
		public override void Reset()
		{
			// Clears the backing field directly, bypassing the setter, so no AI data is built
			// during reset.
			isControledByBot = false;
			aiDataInited = false;
			cast.Clear();
			summonSkillUsages.Clear();
			base.Reset();
		}

        public void ForceBotControl(bool value)
		{
			IsControledByBot = value;
		}

		#region View
		protected override void InitViewInternal()
		{
			base.InitViewInternal();
			HeroView = (HeroView)EntityView;
		}

		protected override EntityView EntityViewInitializator()
		{
			return gameObject.AddComponent<HeroView>();
		}
        #endregion

        protected override void PostInitAfterFrame()
        {
            base.PostInitAfterFrame();
            // Set only after the delay, as the field comment requires: bots drive the hero in test
            // PvE mode or when the hero's role differs from the local player's.
            IsControledByBot = PersistentSingleton<GameManager>.instance.GameSetup.enemyMode == EnemyMode.TestPvE || global::Core.InGameModels.Player.LocalPlayer.Role != Player.Role;
        }
    }
}
