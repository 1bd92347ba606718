using System;
using QTree;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Core.InGameModels.Skills.ScriptableSkills {
	public static class ScriptableSkillHelper {
		/// <summary>
		/// Picks a cast point: starts at the first unit in priority order, then folds in later
		/// units as a running mean while the centre stays within radius of that first unit. With
		/// ensureEntityInside a unit is folded in only if every unit already taken stays within
		/// radius of the moved centre. Returns false only for an empty input.
		/// </summary>
		public static bool EstimateSkillPositionAccordingToPriority(Entity Owner, IEnumerable<Entity> consideredUnits, float radius,
			Func<Entity, float> priorityFunction,
			out Vector3 pos, bool ascendingOrder = true, bool ensureEntityInside = false) {
			pos = Vector3.zero;
			if (consideredUnits.Count() == 0)
				return false;

			var sortedEntityList = new List<Entity>();

			if (ascendingOrder) {
				sortedEntityList = consideredUnits.OrderBy(priorityFunction).ToList();
			} else {
				sortedEntityList = consideredUnits.OrderByDescending(priorityFunction).ToList();
			}

			if (sortedEntityList.Count == 0) return false;

			Entity target = null;
			Vector3 targetCenter = Vector3.zero;
			int counter = 0;
			var takenUnits = new List<Entity>();

			for (int i = 0; i < sortedEntityList.Count; i++) {
				// On the first pass targetCenter is zero, so newCenter becomes the first unit's
				// position exactly.
				var diff = sortedEntityList[i].Position - targetCenter;
				var sqrMag = diff.sqrMagnitude;
				// Incremental mean: with centre (0,0,0) from one unit and a next unit at (4,0,0),
				// the new centre is (2,0,0).
				var newCenter = targetCenter + diff / (counter + 1);
				if (target == null) {
					target = sortedEntityList[i];
					counter++;
					targetCenter = newCenter;
					takenUnits.Add(target);
				} else if (sqrMag < (radius * radius)) {
					if ((newCenter - target.Position).sqrMagnitude < (radius * radius)
						&& (!ensureEntityInside || takenUnits.All(x => (x.Position - newCenter).sqrMagnitude < radius * radius))) {
						counter++;
						targetCenter = newCenter;
						takenUnits.Add(sortedEntityList[i]);
					}
				}
				
			}
			pos = targetCenter;
			return target != null ? true : false;
		}
	}
}
