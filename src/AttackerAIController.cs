/*
 * Chooses skill casts and attack targets for an attacker entity, and makes it fight back when hit.
 * Initialize must run first: it caches the Attacker cast of the controller's entity, clears its
 * target and subscribes OnBeingHit. UpdateCastTarget and UpdateAttackTarget each run one check per
 * enumeration. Target search goes through FindClosestValidNonObstacleTarget, which tries
 * FindStrongHateTarget first and then a quad-tree search filtered by TargetSelector. Subclasses
 * change behaviour by overriding the virtual steps.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Factory;
using Core.InGameModels.Skills;
using UnityEngine;
using Core.InGameModels;
using Core.Enums;
using Assets.Scripts.InGameModels;

public class AttackerAIController : EntityAIController
{
    /// <summary>
    /// Stored as an unevaluated LINQ query, so each enumeration rereads attacker.Skills; only the
    /// query object is cached.
    /// </summary>
    private IEnumerable<ScriptableSkill> usableSkills;
    private IEnumerable<ScriptableSkill> UsableSkills
    {
        get
        {
            if ( usableSkills == null )
            {
                // Needs attacker to be set, so it must not be read before Initialize.
                usableSkills = attacker.Skills.OfType<ScriptableSkill>().Where(x => x.Category != SkillCategory.Simple);
            }
            return usableSkills;
        }
    }
    /// <summary>
    /// Seconds a valid, non-priority target is kept before a new search may replace it.
    /// </summary>
    private float findTargetCooldown = 1f;
    protected Attacker attacker;
    private static GraphTarget graphTarget = GraphTarget.UpdateTargetReact;

    public override void Initialize( Core.InGameControllers.EntityController controller )
    {
        base.Initialize(controller);

        attacker = (Attacker) controller.Entity;
        attacker.AttackTarget = null;
        attacker.onHandleHit += OnBeingHit;
    }

    /// <summary>
    /// Yields exactly one result, so each enumeration runs the cast check once.
    /// </summary>
    public IEnumerator<React.NodeResult> UpdateCastTarget()
    {
        yield return UpdateCastTargetInternal();
    }

    protected virtual React.NodeResult UpdateCastTargetInternal()
    {
        // Heroes, bosses and attackers that are not yet post-initialized never get an automatic
        // cast here.
        if ( !attacker.PostInitialized || attacker.IsHero || attacker.IsBoss )
        {
            return React.NodeResult.Success;
        }

        if ( attacker.ValidSkillTarget || attacker.IsCastingSkill )
        {
            return React.NodeResult.Success;
        }
        if ( !UsableSkills.Any() )
        {
            return React.NodeResult.Success;
        }

        // One search serves every skill; it is then split into same-team and other-team lists for
        // ShouldBeUsedByAI.
        List<Entity> foundEntities = QTree.QuadTreeFinder.FindRect( attacker.QuadTreePosition, attacker.VisibilityRange, x => x.IsTargetableBySpell );
        List<Entity> foundAllies = foundEntities.FindAll(x => x.Team == attacker.Team);
        List<Entity> foundEnemies = foundEntities.FindAll(x => x.Team != attacker.Team);

        // Skills are tried in list order and at most one is cast per call; the first skill that
        // accepts the lists wins.
        foreach (var skill in UsableSkills)
        {
            Vector3? targetPos;
            if ( skill.ShouldBeUsedByAI(foundAllies, foundEnemies, out targetPos))
            {
                attacker.AttackerController.UseSkill( skill, targetPos, null );
                return React.NodeResult.Success;
            }
        }

        // Every path returns Success, so no outcome of this check fails the caller.
        return React.NodeResult.Success;
    }

    public IEnumerator<React.NodeResult> UpdateAttackTarget()
    {
        yield return UpdateAttackTargetInternal();
    }

    protected virtual React.NodeResult UpdateAttackTargetInternal()
    {
        if ( !attacker.CanAttack )
        {
            if(attacker.showLog)
            this.Log("UpdateAttackTargetInternal Cant attack");
            return React.NodeResult.Success;
        }

        if ( attacker.State == EntityState.Dead || attacker.State == EntityState.Victory )
        {
            if(attacker.showLog)
            this.Log("UpdateAttackTargetInternal invalid state");

            return React.NodeResult.Success;
        }

        // A valid current target is kept if it was forced, has a priority category, or was
        // assigned under a second ago; for example, assigned at 10.0 with Time.time 10.5 gives
        // 11.0 > 10.5, so it is kept.
        if ( attacker.ValidTarget )
        {
            if ( attacker.IsOnForceAttack )
            {
                if(attacker.showLog)
                this.Log("UpdateAttackTargetInternal 3");
                return React.NodeResult.Success;
            }
            if ( EntityCategoryHelper.HasCategory( attacker.AttackTarget, attacker.PrioritizedTargetCategories ) )
            {
                if(attacker.showLog)
                this.Log("UpdateAttackTargetInternal Current target is priority");
                return React.NodeResult.Success;
            }
            if ( attacker.LastAttackTargetAssignedTime + findTargetCooldown > Time.time )
            {
                if(attacker.showLog)
                this.Log("UpdateAttackTargetInternal target cd finding");
                return React.NodeResult.Success;
            }
        }

        // No retargeting while an attack is being launched.
        if ( attacker.CurrentAttackStage == AttackStage.Launching )
        {
            return React.NodeResult.Success;
        }

        Entity found = FindClosestValidNonObstacleTarget();
        if ( found == null )
        {
            NoValidNonObstacleTargetFound();
            return React.NodeResult.Success;
        }

        if ( attacker.AttackTarget == found )
        {
            return React.NodeResult.Success;
        }

        bool foundHasCat = EntityCategoryHelper.HasCategory( found, attacker.PrioritizedTargetCategories );
        bool foundIsHeroOrBoss = found.IsHero || found.IsBoss;

        // A hero or boss without a priority category does not replace a target that is still
        // valid.
        if ( attacker.ValidTarget && !foundHasCat && foundIsHeroOrBoss )
        {
            return React.NodeResult.Success;
        }

        AssignValidAttackTarget( found );
        return React.NodeResult.Success;
    }

    /// <summary>
    /// Hook for subclasses; empty here.
    /// </summary>
    protected virtual void NoValidNonObstacleTargetFound()
    {

    }

    protected virtual void AssignValidAttackTarget( Entity found )
    {
        if(attacker.showLog)
        this.Log("ValidNonObstacleTargetFound assign target");
        attacker.AttackTarget = found;
    }

    /// <summary>
    /// The attacker parameter shadows the field, so this.attacker is the entity that owns this
    /// controller.
    /// </summary>
    protected virtual void OnBeingHit( Core.InGameModels.Skills.SkillOwner attacker, Entity victim, DamageInstance[] dmg, float totalDmg, Core.InGameModels.Skills.Skill skill, Core.InGameControllers.HitAttribute attribute )
    {
        Entity entityAttacker = attacker as Entity;
        if ( entityAttacker != null && victim == this.attacker )
        {
            // An attacker that already has a valid target, or is a boss or hero, ignores the hit.
            if ( this.attacker.ValidTarget || this.attacker.IsBoss || this.attacker.IsHero )
            {
                return;
            }
            if ( !EntityCategoryHelper.Intersects( this.attacker.AttackTargetCategories , entityAttacker.EntityCategories ))
            {
                return;
            }
            var sqrDistance = (entityAttacker.Position - this.attacker.Position).sqrMagnitude;
            // Comparing squared distances against 4·r² means fighting back only when the hitter is
            // within twice the visibility range; with r = 5 the limit is 100, that is 10 units.
            if ( sqrDistance < 4 * this.attacker.VisibilityRange * this.attacker.VisibilityRange )
            {
                this.attacker.AnaAgent.DirectLog( "Being attacked by [" + entityAttacker.Id + "], fight back" );
                this.attacker.AttackTarget = entityAttacker;
            }
        }
    }

    /// <summary>
    /// Rejects targetables that are not targetable, on the same team, outside the attack
    /// categories, not in sight, or obstacles.
    /// </summary>
    protected virtual bool TargetSelector( Entity possibleTarget )
    {
        if ( !possibleTarget.IsTargetable )
        {
            return false;
        }
        if ( possibleTarget.Team ==  attacker.Team )
        {
            return false;
        }
        if ( !EntityCategoryHelper.HasCategory( possibleTarget, attacker.AttackTargetCategories ) )
        {
            return false;
        }
        if ( !attacker.HasInSight( possibleTarget ) )
        {
            return false;
        }

        if ( possibleTarget.IsObstacle )
        {
            return false;
        }

        return true;
    }


    /// <summary>
    /// Casts from the last path corner toward targetPos over the remaining distance and returns the
    /// first obstacle entity it hits.
    /// </summary>
    protected Entity GetBlockingObstacle2( UnityEngine.AI.NavMeshPath path, Vector3 targetPos )
    {
        var corners = path.corners;
        Vector3 endPoint = corners[corners.Length - 1];

        Vector3 toTargetDir = targetPos - endPoint;
        Vector3 dir;

        dir = toTargetDir.normalized;


        var mag = toTargetDir.magnitude;
        Entity entity = FirstObstacleHitOnRay( endPoint, dir, mag);

        return entity;
     }

    private Entity FirstObstacleHitOnRay(Vector3 origin, Vector3 dir, float mag)
     {
        RaycastHit hit;
        int mask = LayerMask.GetMask("AICollider");
        Vector3 offset = origin;
         // A hit without a NavMeshObstacle restarts the ray 0.1 units past the hit point with the
         // same length, so such colliders are stepped through.
         while ( Physics.Raycast(offset, dir, out hit, mag, mask) )
         {
             if ( hit.transform.GetComponent<UnityEngine.AI.NavMeshObstacle>() == null )
             {
                 offset = hit.point + dir * 0.1f;
                continue;
             }

             Entity result = hit.transform.GetComponentInParent<Entity>();

             if ( result != null)
             {
                 return result;
             }
             else
             {
                 this.Log("impossibu??");
                 // An obstacle with no Entity in its parents ends the search with null.
                 break;
             }
         }


         return null;
     }

    protected
    virtual Entity FindClosestValidNonObstacleTarget()
    {
        Entity found = null;

        if ( attacker.HasStrongEntityHate)
        {
            found = FindStrongHateTarget();
        }

        if ( found == null )
        {
            // Inner search radius: with MinAttackRange 2 and Radius 1 it is 3; when MinAttackRange
            // is 0 it is 0.
            float minSearchRange = (attacker.MinAttackRange > 0f) ? (attacker.MinAttackRange + attacker.Radius) : 0f;
            found = QTree.QuadTreeFinder.FindClosestEntityWithPriority( attacker.QuadTreePosition, minSearchRange, attacker.VisibilityRange + attacker.Radius, TargetSelector, attacker.PrioritizedTargetCategories );
        }

        return found;
    }

    private Entity FindStrongHateTarget()
    {
        // Any team other than East is treated as fighting East.
        Team enemyTeam = ( attacker.Team == Team.East ) ? Team.West : Team.East;

        var possibleCandidate = EntityFactory.Instance.GetEntitiesOfTeam( enemyTeam );

        Entity found = null;
        float foundSqrDist = float.PositiveInfinity;
        var sqrVis = attacker.VisibilityRange*attacker.VisibilityRange;

        foreach ( var possibleTarget in possibleCandidate )
        {
            if ( !possibleTarget.IsTargetable )
                continue;
            if ( possibleTarget.Team ==  attacker.Team )
                continue;
            // The range filter uses the full 3D distance, while ranking below uses the XZ
            // distance.
            if ( (possibleTarget.Position - attacker.Position ).sqrMagnitude > sqrVis )
                continue;

            if ( EntityCategoryHelper.HasCategory( possibleTarget, attacker.PrioritizedTargetCategories ) )
            {
                float distance = ( possibleTarget.Position - attacker.Position ).SqrMagnitudeXZ();
                // When the target lies at greater x for East, or smaller x for West, its score is
                // lowered by the square of its x; for an East attacker at x 0 and a target at (3,
                // 4) in XZ, 25 − 9 = 16.
                if ( (attacker.Team == Team.East && possibleTarget.Position.x > attacker.Position.x) || (attacker.Team == Team.West && possibleTarget.Position.x < attacker.Position.x) )
                    distance -= possibleTarget.Position.x* possibleTarget.Position.x;
                if ( distance < foundSqrDist )
                {
                    foundSqrDist = distance;
                    found = possibleTarget;
                }
            }
        }

        return found;
    }
}
