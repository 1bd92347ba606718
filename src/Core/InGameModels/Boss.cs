/*
 * Defines a boss unit built on Mover. When a defending player owns it, it takes its guardian
 * skills from that player's settings, starts at the main base spawn point, and stays stunned if it
 * is a dragon and the defend settings mark the dragon stunned. Init keeps the boss init data.
 * PostInitializeInternal builds the skills and then starts a coroutine that waits for the main
 * base view before moving the boss to a navmesh-safe default position. The view component is a
 * DragonView or a BossView, depending on IsDragon.
 */
using Core.Enums;
using Core.InitData;
using Core.InGameControllers;
using Core.InGameModels.Skills;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core.Settings;

namespace Core.InGameModels
{
	public class Boss : Mover
	{
		public BossView BossView { get; private set; }
		public float MoveRangeFromBase { get; private set; }
		public Vector3 DefaultPosition { get; private set; }
		public BossInitData BossInitData { get; private set; }
		

		public override bool CanAttack {
			get {
				// Attacking needs at least one entry in AttackerInit.attackAvailables on top of
				// the base checks.
				return AttackerInit.attackAvailables.Count > 0 && base.CanAttack;
			}
		}

		public override bool CanMove {
			get {
				// Movement is also blocked while the pathfinder is force-disabled.
				return base.CanMove && !Pathfinder.IsForcedDisabled;
			}
		}

		public List<Skill> GuardianSkills { get; private set; }
		public List<Skill> GuardianSpawnSkills { get; private set; }

		public bool IsDragonStunned { get; private set; }
		/// <summary>
		/// IsDragonStunned is set only during post-initialization, so from then on it keeps the
		/// boss stunned whatever the base state is.
		/// </summary>
		public override bool IsStunned { get { return IsDragonStunned || base.IsStunned; } }

		public override void Init (EntityInitData initData, EntitySettings settings)
		{
			base.Init (initData, settings);
			BossInitData = initData as BossInitData;
		}

		protected override void PostInitializeInternal (EntityController controller)
		{
			base.PostInitializeInternal (controller);

            var ply = OriginPlayer as PlayerDefender;
			if (ply != null) {
				GuardianSkills = new List<Skill>();
				GuardianSpawnSkills = new List<Skill>();

				// A code whose skill comes back null is skipped. For an owner that is not a
				// defender, both skill lists stay null.
				foreach (string code in ply.Settings.guardianSkillCodeNames) {
					Skill skill = CreateAndAddSkill(new SkillSettings(code));
					if(skill == null) continue;

					skill.IsUsableByPlayer = false;
					GuardianSkills.Add(skill);
					if (skill.Category == SkillCategory.Summon) {
						GuardianSpawnSkills.Add(skill);
					}
				}
                // This is a temporary position; GetDefaultPosition replaces it once the base view
                // exists.
                Position = ply.MainBase.SpawnUnitPosition;

                bool isStunned = false;
                if (DestroyableSingleton<GameplayManager>.instance.DefendSettings.dragon != null)
                {
                    isStunned = DestroyableSingleton<GameplayManager>.instance.DefendSettings.dragon.isStunned;
                }
                IsDragonStunned = IsDragon && isStunned;
            }

			StartCoroutine(GetDefaultPosition());
		}

		IEnumerator GetDefaultPosition() {
			var defPlayer = OriginPlayer as PlayerDefender;
			if (defPlayer == null) {
				Debug.LogError ("[Boss] OriginPlayer is not a playerDefender ??");
				yield break;
			}

			// Polls once per frame, with no timeout, until the main base and its view both exist.
			while (defPlayer.MainBase == null || defPlayer.MainBase.EntityView == null) {
				yield return null;
			}

			var navMeshSafePos = defPlayer.MainBase.SpawnUnitPosition;
			navMeshSafePos.NavMeshSafe(5f, out navMeshSafePos);

			DefaultPosition = navMeshSafePos;
			Position = navMeshSafePos;
			// Making the move target equal to the position leaves the boss standing at its default
			// spot.
			MoveTargetPosition = navMeshSafePos;
			UpdateQTree(true);
		}


		protected override void InitializeEntityStats() {
			base.InitializeEntityStats();

			var data = InitData as BossInitData;
			if (data != null) {
				// Level starts at 1, so level 3 reads entry 2; 8f is passed as At's second
				// argument.
				MoveRangeFromBase = data.moveRangeFromBase.At(Level-1, 8f);
			}
		}

		protected override void InitViewInternal ()
		{
			base.InitViewInternal ();

			BossView = (BossView)EntityView;
		}

		protected override EntityView EntityViewInitializator ()
		{
			return IsDragon ? 
				gameObject.AddComponent<DragonView>() : 
				gameObject.AddComponent<BossView>();
		}
	}
}
