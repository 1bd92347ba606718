/*
 * Variant of SimpleShoot that clears the given origin list and fills it with every one of the
 * attacker's ShootOriginTransforms.
 */
using System.Collections.Generic;
using Core.InGameModels.Statistics;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class MultiOriginPerHitShoot : SimpleShoot
    {
        protected override void SetUpShootOrigins(ref List<Transform> originList)
        {
            originList.Clear();
            originList.AddRange(AttackerOwner.ShootOriginTransforms);
        }
    }
}
