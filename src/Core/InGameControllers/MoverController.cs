using Core.Enums;
using Core.InGameModels;
using UnityEngine;

namespace Core.InGameControllers
{
	/// <summary>
	/// Moves a mover toward its MoveTargetPosition (set by its AI or the replay) through its
	/// pathfinder, at its move speed, unless it cannot move, is asleep, or stands in range of a
	/// target it can attack. A moving mover is in the Run state and faces where it goes; a
	/// standing one that can be pushed gives way to the units pushing it.
	/// </summary>
	public class MoverController : AttackerController
	{
		/// <summary>
		/// Distance on the ground below which the mover counts as arrived.
		/// </summary>
		public float arriveDistance = 0.1f;

		protected Mover mover;

		public override void Initialize(Entity entity)
		{
			base.Initialize(entity);
			mover = (Mover)entity;
		}

		public override bool UpdateController()
		{
			if (!base.UpdateController())
			{
				if (mover.State == EntityState.Run)
				{
					mover.State = EntityState.Stay;
				}
				return false;
			}

			UpdateMovement();
			return true;
		}

		protected virtual void UpdateMovement()
		{
			MoverPathfinder pathfinder = mover.Pathfinder;
			if (pathfinder == null)
			{
				return;
			}

			if (ShouldMove())
			{
				if (mover.HasUnobstructedMovement)
				{
					pathfinder.UpdateMovePositionToWithoutPathfinding(mover.MoveTargetPosition, mover.Radius, mover.MoveSpeed);
				}
				else
				{
					pathfinder.UpdatePositionToMoveTo(mover.MoveTargetPosition, mover.MoveSpeed);
				}

				Vector3 moveDir = pathfinder.CurrentMoveDir;
				if (Mathf.Abs(moveDir.x) + Mathf.Abs(moveDir.z) > 0.01f)
				{
					if (mover.State == EntityState.Stay || mover.State == EntityState.Rotate)
					{
						mover.State = EntityState.Run;
					}
					RotateTowards(mover.Position + moveDir);
					return;
				}
			}

			if (mover.State == EntityState.Run)
			{
				mover.State = EntityState.Stay;
			}

			if (mover.CanBePushed && mover.CurrentAttackStage == AttackStage.NoAttack && !mover.IsCastingSkill)
			{
				pathfinder.UpdateJustPushing();
			}
		}

		private bool ShouldMove()
		{
			if (!mover.CanMove || !mover.EnabledMovement || mover.IsSleeping || mover.MoveSpeed <= 0f)
			{
				return false;
			}

			if (mover.State == EntityState.Dead || mover.State == EntityState.Victory)
			{
				return false;
			}

			if (mover.CanAttack && mover.ValidTarget && mover.HasInRange(mover.AttackTarget))
			{
				return false;
			}

			Vector3 toTarget = mover.MoveTargetPosition - mover.Position;
			return toTarget.x * toTarget.x + toTarget.z * toTarget.z > arriveDistance * arriveDistance;
		}
	}
}
