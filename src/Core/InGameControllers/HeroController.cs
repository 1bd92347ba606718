using System;
using Core.Enums;
using Core.InGameModels;
using UnityEngine;

namespace Core.InGameControllers
{
	/// <summary>
	/// Controller of a hero. Besides moving and attacking like any mover, the local player's hero
	/// (when no bot drives it) attacks the enemy the player taps: the tap forces the attack,
	/// consumes the pointer release and raises onTargetSelected. The tutorial can block this.
	/// </summary>
	public class HeroController : MoverController
	{
		public event Action<Entity> onTargetSelected;

		public bool isTargetingBlockedByTutorial;

		protected Hero hero;

		private PointerController pointerController;

		public override void Initialize(Entity entity)
		{
			base.Initialize(entity);
			hero = (Hero)entity;

			if (!GameplayManager.IsInReplay && PointerController.instance != null)
			{
				pointerController = PointerController.instance;
				pointerController.eventMainPointerUp += OnMainPointerUp;
			}
		}

		protected override void OnDestroy()
		{
			if (pointerController != null)
			{
				pointerController.eventMainPointerUp -= OnMainPointerUp;
				pointerController = null;
			}
			base.OnDestroy();
		}

		private void OnMainPointerUp(int pointerId, Vector2 screenPos)
		{
			if (PointerController.IsMainPointerUpUsed || isTargetingBlockedByTutorial)
			{
				return;
			}
			if (hero == null || hero.Player != Player.LocalPlayer || hero.IsControledByBot || !hero.IsAlive)
			{
				return;
			}
			if (SkillInputController.IsCapturing)
			{
				return;
			}

			PointerController.Pointer pointer = pointerController.currentPointers[pointerId];
			if (pointer != null && pointer.isOverGUIOnPhaseBegin)
			{
				return;
			}

			CameraController cameraController = CameraController.instance;
			if (cameraController == null || cameraController.Cam == null || cameraController.IsDragged)
			{
				return;
			}

			Entity target = FindTappedEnemy(cameraController.Cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f)));
			if (target == null)
			{
				return;
			}

			hero.ForceAttack(target);
			PointerController.UseMainPointerUpEvent();
			if (onTargetSelected != null)
			{
				onTargetSelected(target);
			}
		}

		/// <summary>
		/// The nearest entity hit by the ray that the hero may attack: an enemy, targetable, of
		/// one of the hero's attack categories.
		/// </summary>
		private Entity FindTappedEnemy(Ray ray)
		{
			Entity result = null;
			float bestDistance = float.PositiveInfinity;
			foreach (RaycastHit hit in Physics.RaycastAll(ray, float.PositiveInfinity))
			{
				if (hit.collider == null || hit.distance >= bestDistance)
				{
					continue;
				}
				Entity entity = hit.collider.GetComponentInParent<Entity>();
				if (entity == null || entity.Team == hero.Team || !entity.IsTargetable)
				{
					continue;
				}
				if (!EntityCategoryHelper.HasCategory(entity, hero.AttackTargetCategories))
				{
					continue;
				}
				result = entity;
				bestDistance = hit.distance;
			}
			return result;
		}
	}
}
