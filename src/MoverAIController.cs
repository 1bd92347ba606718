/*
 * Movement logic for units that walk across the map, layered on the attacker AI. UpdateMovement
 * wraps UpdateMovementInternal so a behaviour tree can run it. Each pass either leaves the unit
 * alone, retreats while it is in fear, closes on the current attack target, or, for attacking
 * players with no target, goes for the selected enemy building or steps forward toward the enemy's
 * direct-control attacker. Target assignment is overridden so that when the NavMesh path is only
 * partial, the obstacle blocking it becomes the target. A fear listener subscribed in Initialize
 * and removed in OnDestroy resets the move target when fear ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.AI;
using Assets.Scripts.AI.AiAnalytic;
using Core.Enums;
using Core.Factory;
using Core.InGameControllers;
using Core.InGameModels;
using Core.InGameModels.Statistics;
using React;
using UnityEngine;
using UnityEngine.AI;

public class MoverAIController : AttackerAIController
{
    protected Mover mover;

    // this is used for the current ormap. but this should be changed dynamically depending on the size of maps
    private float moverForwardStrength = 10;

    [Obsolete]
    private static readonly GraphTarget graphTarget;

    /// <summary>
    /// Heroes look twice as far ahead (20 instead of 10), which lengthens every forward, retreat
    /// and chase step below.
    /// </summary>
    public override void Initialize(EntityController controller)
    {
        base.Initialize(controller);

        mover = (Mover)controller.Entity;

        if (mover.IsHero)
        {
            moverForwardStrength = 20f;
        }

        mover.FearStatistic.onBoostRecalculated += OnFearStatisticChanged;
    }

    /// <summary>
    /// Checks mover before unsubscribing, so a controller whose Initialize never set it does not
    /// fail here.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (mover)
        {
            mover.FearStatistic.onBoostRecalculated -= OnFearStatisticChanged;
        }
    }

    /// <summary>
    /// Runs when the fear boost is recalculated. Only a drop from a positive value to 0 matters,
    /// and it sends the unit back toward MapEndPoint after the retreat branch had aimed it at the
    /// start.
    /// </summary>
    private void OnFearStatisticChanged(Statistic stat, float valBefore, float valAfter)
    {
        if (valAfter == 0 && valBefore > 0)
        {
            mover.MoveTargetPosition = mover.MapEndPoint;
        }
    }

    /// <summary>
    /// Single-step iterator for the behaviour tree; subclasses change movement by overriding
    /// UpdateMovementInternal.
    /// </summary>
    public System.Collections.Generic.IEnumerator<NodeResult> UpdateMovement()
    {
        yield return UpdateMovementInternal();
    }

    /// <summary>
    /// Takes a point moverForwardStrength ahead along the default direction, bent by the flock
    /// vector, and snaps it to the NavMesh within 2 units. If that point is within 5 units of the
    /// enemy's direct-control attacker or past it, the attacker's position is returned instead.
    /// Example: direction x +1 and a boss at x 100 give a cut-off at 95, so a point at 97 returns
    /// the boss position.
    /// </summary>
    virtual public Vector3 AttackerDefaultMove()
    {
        //De facto movement while the unit is chasing
        Vector3 pos = mover.Position + (mover.DefaultMoveDirection + mover.FlockVector.ToVec3XZ()).normalized * moverForwardStrength;
        mover.EnabledMovement = true;
        Vector3 moveToPos;

        pos.NavMeshSafe(2f, out moveToPos);

        // The opponent is judged against the local player's team: movers on that team face
        // EnemyPlayer, and all others face LocalPlayer.
        Player enemyPlayer = mover.Team == Player.LocalPlayer.Team ? Player.EnemyPlayer : Player.LocalPlayer;

        Attacker boss = enemyPlayer.DirectControllAttacker;

        if (boss == null)
        {
            return mover.MapEndPoint;
        }

        if ((moveToPos.x - (boss.Position.x - (mover.DefaultMoveDirection.x) * 5)) * mover.DefaultMoveDirection.x > 0)
        {
            moveToPos = boss.Position;
        }

        return moveToPos;
    }

    /// <summary>
    /// The checks run in order: immobile, sleeping, dead or victorious units change nothing; fear
    /// overrides any target; otherwise the target decides between chasing and no-target behaviour.
    /// </summary>
    protected virtual NodeResult UpdateMovementInternal()
    {
        if (!mover.CanMove)
        {
            return NodeResult.Success;
        }
        if (mover.IsSleeping)
        {
            return NodeResult.Success;
        }
        if (mover.State == EntityState.Dead || mover.State == EntityState.Victory)
        {
            return NodeResult.Success;
        }

        if (mover.IsInFear)
        {
            // Builds a retreat point behind the unit and keeps it only while it is still ahead of
            // MapStartPoint along the move direction. Example: direction x +1 and a start at x 0
            // make a point at x −3 give (−3 − 0) × 1 < 0, so MapStartPoint is used.
            Vector3 pos = mover.Position + (-mover.DefaultMoveDirection) * moverForwardStrength;

            Vector3 moveToPos;

            if (pos.NavMeshSafe(1f, out moveToPos))
            {
                //Be careful with forward
                moveToPos = (moveToPos.x - mover.MapStartPoint.x) * mover.DefaultMoveDirection.x > 0 ? moveToPos : mover.MapStartPoint;
                mover.MoveTargetPosition = moveToPos;
            }
            else
            {
                mover.MoveTargetPosition = mover.MapStartPoint;
            }

            return NodeResult.Success;
        }

        //Has target, target is not obstacle -> chase them.        
        if (mover.ValidTarget && !mover.IsObstacle)
        {
            return MoveWithValidAttackTarget();
        }
        else
        {
            return MoveWithNoValidAttackTarget();
        }

    }

    /// <summary>
    /// Only attacking players move here. A unit not already attacking checks the selected enemy
    /// building. Once it is within 5 units of a point 1.2 radii in front of that building, or
    /// beyond it, it targets the building or a closer eligible enemy. Example: direction +1 and a
    /// building at x 50 with radius 5 put the edge at 44, which triggers once the mover's x passes
    /// 39. Otherwise the move target comes from AttackerDefaultMove.
    /// </summary>
    protected virtual NodeResult MoveWithNoValidAttackTarget()
    {
        GraphFragment gf = mover.AnaAgent.GraphFragment(graphTarget);
        gf.If("Is Role == Attack ?", NodeFlag.NoFlag);
        if (mover.Player.Role == PlayerRole.Attack)
        {
            gf.If("Mover.State != EntityState.Attack?", NodeFlag.Yes);
            if (mover.State != EntityState.Attack)
            {
                gf.If("Is going to pass enemy buildings?", NodeFlag.Yes);
                Entity furthestBuildingRemained;
                if (GetFurthestBuildingFromTheirBase(mover.Team, out furthestBuildingRemained) &&
                    (furthestBuildingRemained.Position.x + (-mover.DefaultMoveDirection.x) * furthestBuildingRemained.Radius * 1.2f - mover.Position.x - 5) * mover.DefaultMoveDirection.x < 0
                    )
                {
                    Entity chosen = furthestBuildingRemained;

                    // The closest matching enemy within 3 radii is preferred over the building.
                    Entity attacker = QTree.QuadTreeFinder.FindClosestEntity(mover.Position, mover.Radius * 3, x => x.IsTargetable && !x.IsObstacle && EntityCategoryHelper.HasCategory(x, mover.AttackTargetCategories) && x.Team != mover.Team);

                    if (attacker != null)
                    {
                        chosen = attacker;
                    }

                    gf.Do("Attack closest building", NodeFlag.Yes);
                    mover.AttackTarget = chosen;
                    mover.AnaAgent.EndAndSubmitGraphFragment(graphTarget, "Attack closest building");

                    return NodeResult.Success;
                }
            }
            gf.Do("Unity move forward", NodeFlag.Auto);
            mover.MoveTargetPosition = AttackerDefaultMove();
            mover.AnaAgent.EndAndSubmitGraphFragment(graphTarget, "Set MoveTargetPosition = point ahead");
        }
        else
        {
            gf.If("No move decision", NodeFlag.No);
            mover.AnaAgent.EndAndSubmitGraphFragment(graphTarget, "No target, no move decision");
        }

        return NodeResult.Success;
    }

    /// <summary>
    /// Targets farther than moverForwardStrength plus 2 are approached in a fixed-length step. Its
    /// direction weights the target direction twice against the flocked default direction, it is
    /// snapped within 2 units, and its x is clamped at MapEndPoint. Nearer targets are walked to
    /// directly. Example: a strength of 10 and a target 15 away give one 10-unit step.
    /// </summary>
    protected virtual NodeResult MoveWithValidAttackTarget()
    {


        GraphFragment gf = mover.AnaAgent.GraphFragment(graphTarget);

        gf.Do("Move towards attack target", NodeFlag.NoFlag);        

        Vector3 diff = mover.AttackTarget.Position - mover.Position;

        float tolerance = 2;
        if (diff.magnitude > moverForwardStrength + tolerance)
        {
            Vector3 moveDirection = mover.DefaultMoveDirection + mover.FlockVector.ToVec3XZ();
            Vector3 searchTargetPosition =
                mover.Position + (moveDirection.normalized + diff.normalized * 2).normalized * moverForwardStrength;
            Vector3 moveToPos;

            searchTargetPosition.NavMeshSafe(tolerance, out moveToPos);
            //do not move further
            moveToPos = (moveToPos.x - mover.MapEndPoint.x) * mover.DefaultMoveDirection.x > 0 ? new Vector3(mover.MapEndPoint.x, moveToPos.y, moveToPos.z) : moveToPos;
            mover.MoveTargetPosition = moveToPos;            
        }
        else
        {
            mover.MoveTargetPosition = mover.AttackTarget.Position;
        }



        mover.AnaAgent.EndAndSubmitGraphFragment(graphTarget, "Move towards attack target");
        return NodeResult.Success;
    }


    private static float furthestBuildingCheckInterval = 1;
    
    private static float lastFurthestBuildingCheckTime;
    private static Entity lastFurthesBuildingCheckResult;


    /// <summary>
    /// Among the other team's targetable, non-obstacle buildings, picks the one with the smallest x
    /// times dirX: the largest x for West attackers and the smallest for East. Example for West:
    /// buildings at x 60 and 80 score −60 and −80, so x 80 wins. The result is stored in a static
    /// field shared by all instances and is returned only while it is still targetable.
    /// </summary>
    static private bool GetFurthestBuildingFromTheirBase(Team attackerTeam, out Entity result)
    {
        result = null;

        if (lastFurthestBuildingCheckTime + furthestBuildingCheckInterval < Time.time)
        {
            IEnumerable<Entity> interestedEntities = EntityFactory.Instance.GetEntitiesOfTeam(attackerTeam == Team.East ? Team.West : Team.East).Where(x =>
           {
               if (!x.IsTargetable)
               {
                   return false;
               }
               if (x.IsObstacle)
               {
                   return false;
               }
               if (!x.IsBuilding)
               {
                   return false;
               }

               return true;
           });
            Entity furthestBuilding = null;
            float selfOnX = float.MaxValue;
            float dirX = attackerTeam == Team.West ? -1f : 1f;

            foreach (var item in interestedEntities)
            {
                // Picks the enemy building furthest along the asking team's advance.
                if (item.Position.x * dirX < selfOnX)
                {
                    selfOnX = item.Position.x * dirX;
                    furthestBuilding = item;
                }
            }

            lastFurthesBuildingCheckResult = furthestBuilding;
        }


        if (lastFurthesBuildingCheckResult != null && lastFurthesBuildingCheckResult.IsTargetable)
        {
            result = lastFurthesBuildingCheckResult;
            return true;
        }
        return false;

    }


    /// <summary>
    /// Applies only to attacking players. A partial path to the current move target makes the
    /// obstacle blocking it the attack target. With a complete path, an obstacle target in the
    /// prioritized categories is dropped so the unit stops hitting it.
    /// </summary>
    protected override void NoValidNonObstacleTargetFound()
    {
        base.NoValidNonObstacleTargetFound();

        if (mover.Player.Role != PlayerRole.Attack)
        {
            return;
        }

        UnityEngine.AI.NavMeshPath mh = mover.Pathfinder.Path;
        if (mh == null)
        {
            return;
        }
        if (mh.status == NavMeshPathStatus.PathPartial)//partial path may occur due to blocking by obstacle
        {
            Entity toAttack = GetBlockingObstacle2(mh, mover.MoveTargetPosition);

            if (toAttack != null)
            {
                attacker.AttackTarget = toAttack;
            }
        }else if(attacker.ValidTarget && attacker.AttackTarget.IsObstacle
            && EntityCategoryHelper.HasCategory(attacker.AttackTarget, attacker.PrioritizedTargetCategories))//we need to stop attacking obstacles (those allies we stop pushing however they stop moving)
        {
            attacker.AttackTarget = null;
        }
    }

    /// <summary>
    /// For attacking players, a target reachable only by a partial path is swapped for the obstacle
    /// blocking the way, or the current target is kept while an obstacle is already being attacked;
    /// in both cases found itself is not assigned. Full paths, and all other roles, assign found
    /// through the base method.
    /// </summary>
    protected override void AssignValidAttackTarget(Entity found)
    {
        if (mover.Player.Role == PlayerRole.Attack)
        {
            NavMeshPath mh;
            MoverPathfinder.CalculatePath(mover.Position, found.Position, out mh, false);

            if (mh.status == NavMeshPathStatus.PathPartial)
            {
                //Case 1:We are still pathing through the same obstacle
                if (attacker.ValidTarget && attacker.AttackTarget.IsObstacle)
                {
                    return;
                }

                //Case 2: We are pathing to something else now (caused by obstacle)
                Entity toAttack = GetBlockingObstacle2(mh, found.Position);

                if (toAttack != null)
                {
                    base.AssignValidAttackTarget(toAttack);
                }
                else
                {
                    if (attacker.showLog)
                    {
                        this.LogError("ValidNonObstacleTargetFound no change");
                    }                    
                }

                return;

            }

           
        }

        base.AssignValidAttackTarget(found);
    }


}
