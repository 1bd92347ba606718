/*
 * Specialises the attacker AI for a boss leashed to its DefaultPosition. BossStateUpdate sends the
 * boss home once it strays past MoveRangeFromBase and stamps a lock time, which makes
 * UpdateAttackTargetInternal skip retargeting for 2.5 seconds. Target search tries attack types
 * from shortest to longest range, searches by facing angle, and TargetSelector also rejects
 * targets outside the leash area.
 */
using Core.Enums;
using Core.InGameModels;
using InGameModels.Entity.Additionals;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BossAIController : MoverAIController
{
    static readonly float lockTargetFindingDuration = 2.5f;
    private Boss boss;
    private float lockTargetFindingTime;
    private List<AttackType> attackTypeOrderedByRange;
    private AttackType attackTypeWithHighestRange;

    public override void Initialize( Core.InGameControllers.EntityController controller )
    {
        base.Initialize(controller);
        boss = (Boss) controller.Entity;
        // Ascending order, so FindClosestValidNonObstacleTarget tries short-range attacks first.
        attackTypeOrderedByRange = boss.RangeStatistic.Keys.OrderBy( x => boss.RangeStatistic.GetFullValueOf( x ) ).ToList();
        attackTypeWithHighestRange = boss.RangeStatistic.GetBestKey();
        lockTargetFindingTime = 0f;
    }


    public IEnumerator<React.NodeResult> BossStateUpdate()
    {
        // Measured from the boss's edge, not its centre.
        float toDefault = ( boss.Position - boss.DefaultPosition ).magnitude - boss.Radius;

        if ( toDefault > boss.MoveRangeFromBase )
        {
            // Starts the lock window; set at 20.0, retargeting is skipped until 22.5.
            lockTargetFindingTime = Time.time;
            boss.AttackTarget = null;
            boss.MoveTargetPosition = boss.DefaultPosition;
        }

        yield return React.NodeResult.Success;
    }

    protected override React.NodeResult UpdateAttackTargetInternal()
    {
        if ( lockTargetFindingTime + lockTargetFindingDuration > Time.time )
        {
            if(boss.showLog)
            this.Log("UpdateAttackTargetInternal lockTargetFinding");
            return React.NodeResult.Success;
        }

        return base.UpdateAttackTargetInternal();
    }

    protected override Entity FindClosestValidNonObstacleTarget()
    {
        Entity found = null;
        if ( attackTypeOrderedByRange != null )
        {
            int count = attackTypeOrderedByRange.Count;
            // Stops at the first attack type that yields a target; types missing from
            // attackAvailables are skipped.
            for ( int i = 0 ; i < count && found == null ; i++ )
            {
                AttackInitData attack = boss.AttackerInit.attackAvailables.Find( x => x.type == attackTypeOrderedByRange[i] );
                if ( attack == null )
                {
                    continue;
                }

                // Capped by visibility; with Radius 2, VisibilityRange 10, attack range 3 and
                // MoveRangeFromBase 5, this is min(12, 10) = 10.
                float searchingRange = Mathf.Min( boss.Radius + boss.VisibilityRange, boss.RangeStatistic.GetFullValueOf( attack.type ) + boss.Radius + boss.MoveRangeFromBase );
                float minSearchRange = (boss.MinAttackRange > 0f) ? (boss.MinAttackRange + boss.Radius) : 0f;
                found = QTree.QuadTreeFinder.FindClosestByAngleEntityWithPriority( boss.QuadTreePosition, boss.EntityView.RendSettings.rotationRoot.forward.ToVec2XZ(), minSearchRange, searchingRange, x => 
                {
                    return EntityCategoryHelper.Intersects( x.EntityCategories, attack.triggerCategories ) && TargetSelector( x );
                }
                , boss.PrioritizedTargetCategories );
            }
        }
        return found;
    }

    protected override bool TargetSelector( Entity possibleTarget )
    {
        // Leash radius around DefaultPosition, using the range of the key chosen in Initialize.
        float moveableRange = boss.MoveRangeFromBase + boss.Radius + boss.RangeStatistic.GetFullValueOf( attackTypeWithHighestRange );

        if ( ( possibleTarget.Position - boss.DefaultPosition ).sqrMagnitude > moveableRange * moveableRange )
        {
            return false;
        }
        return base.TargetSelector( possibleTarget );
    }
}
