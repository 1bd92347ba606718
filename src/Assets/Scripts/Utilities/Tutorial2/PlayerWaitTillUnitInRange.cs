/*
 * Waits until an active, targetable entity with a given package name is inside a viewport window,
 * then takes the one nearest the local hero. It publishes that entity as CurrentFocusedWorldUnit,
 * both on this task and on the current tutorial stage. Run polls ClosestTarget with EntitySelector
 * once per real-time second until it finds a match.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using Core.Factory;
using Core.InGameModels;

namespace Assets.Scripts.Utilities.Tutorial2
{
    [Serializable]
    public class PlayerWaitTillUnitInRange : Task
    {
        public string unitPackageName;
        /// <summary>
        /// Sets the default horizontal viewport window to 0.2–0.65, with both bounds exclusive; the
        /// vertical window is fixed at 0.2–0.8 in CheckIfInScreen.
        /// </summary>
        public Vector2 screenPointXRange = new Vector2(0.2f, 0.65f);

        public PlayerWaitTillUnitInRange(string unitPackageName, Vector2? screenPointXRange = null)
        {
            this.unitPackageName = unitPackageName;
            // A null argument keeps the default range.
            if (screenPointXRange != null && screenPointXRange.HasValue)
                this.screenPointXRange = screenPointXRange.Value;
        }

        /// <summary>
        /// Viewport x and y run from 0 to 1 across the screen, and z is the distance in front of
        /// the camera. For example, a point at (0.5, 0.5, 10) passes, while x = 0.7 fails with the
        /// default range.
        /// </summary>
        private bool CheckIfInScreen(Entity e)
        {
            var point = DestroyableSingleton<CameraController>.instance.Cam.WorldToViewportPoint(e.Position);
            return point.z > 0.2 && point.x > screenPointXRange.x && point.x < screenPointXRange.y && point.y > 0.2f && point.y < 0.8f;
        }

        /// <summary>
        /// Activity is checked first, then screen position, then targetability, and the package
        /// name last.
        /// </summary>
        private bool EntitySelector(Entity e)
        {
            if (e.gameObject.activeInHierarchy == false) return false;
            if (CheckIfInScreen(e) == false) return false;
            if (e.IsTargetable == false) return false;

            return e.PackageName == unitPackageName;
        }

        /// <summary>
        /// Returns null when there is no local player. It checks every entity from EntityFactory
        /// and compares squared distances to the hero; on a tie, the entity found first is kept.
        /// </summary>
        private Entity ClosestTarget(Func<Entity, bool> targetSelector)
        {
            if (Player.LocalPlayer == null) return null;

            var hero = Player.LocalPlayer.Hero;
            var enemies = StaticSingleton<EntityFactory>.Instance.GetAllEntities();
            Entity closestTarget = null;
            float closestTargetDisSqr = float.MaxValue;

            foreach (var baseEntity in enemies)
            {
                if (targetSelector(baseEntity))
                {
                    float dis = (baseEntity.Position - hero.Position).sqrMagnitude;
                    if (dis < closestTargetDisSqr)
                    {
                        closestTarget = baseEntity;
                        closestTargetDisSqr = dis;
                    }
                }
            }

            return closestTarget;
        }


        public Entity CurrentFocusedWorldUnit { get; private set; }
        public IEnumerator Run(Action onTaskDone = null)
        {
            // The wait is in real time, so polling goes on even while timeScale is at the paused
            // value. The loop has no limit and runs until a matching unit appears.
            var wait = new WaitForSecondsRealtime(1);
            var unit = ClosestTarget(EntitySelector);
            while (unit == null)
            {
                yield return wait;
                unit = ClosestTarget(EntitySelector);
            }

            CurrentFocusedWorldUnit = unit;
            if (PersistentSingleton<TutorialManager>.instance.CurrentTutorialStage != null)
            {
                PersistentSingleton<TutorialManager>.instance.CurrentTutorialStage.CurrentFocusedWorldUnit = unit;
            }
            if (onTaskDone != null) onTaskDone();
            yield break;
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
