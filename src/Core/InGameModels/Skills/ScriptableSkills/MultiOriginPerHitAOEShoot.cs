/*
 * Variant of SimpleAOEShoot that shoots from all of the attacker's ShootOriginTransforms, copied
 * into the caller's list after clearing it.
 */
using System.Collections.Generic;
using Core.InGameModels.Statistics;
using QTree;
using UnityEngine;

namespace Core.InGameModels.Skills.ScriptableSkills
{
    public class MultiOriginPerHitAOEShoot : SimpleAOEShoot
    {
        protected override void SetUpShootOrigins(ref List<Transform> originList)
        {
            originList.Clear();
            originList.AddRange(AttackerOwner.ShootOriginTransforms);
        }
    }
}
