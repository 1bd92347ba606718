/*
 * A bullet aimed at an entity's ShootTargetPos, captured when the bullet is launched; the target
 * point does not change if the victim moves. On arrival, with no explosion range it hits only the
 * victim. With a positive range, it hits every targetable entity near the impact that is not on
 * the attacker's team and matches the attacker's target categories. onHitEntity is called for each
 * entity hit. InstantiateAndSend is called on a prefab: it takes a pooled copy at the start point
 * and initializes it.
 */
using Core.InGameControllers;
using Core.InGameModels;
using Core.InGameModels.Skills;
using QTree;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EntityTargetBullet : Bullet
{
    public override BulletType Type
    {
        get { return BulletType.Entity; }
    }
    #region Fields
    private Entity victim;
    private float explosionRange;
    private HitAttribute hitAttribute;
    private System.Action<Entity> onHitEntity;
    #endregion

    #region Inistantiate and Initialize Methods
    public virtual EntityTargetBullet InstantiateAndSend(Vector3 startPos, Entity victim, Assets.Scripts.InGameModels.DamageInstance[] damage, HitAttribute hitAttribute, Attacker attacker, Skill skill, System.Action<Entity> onHitEntity = null, Quaternion? rotation = null, float explosionRange = 0f)
    {
        // The rotation passed here is replaced by the LookAt in BasicInitialize.
        EntityTargetBullet effect = FXPoolController.CreateFxEffect(this, FXPoolController.Transform, startPos, rotation??Quaternion.identity);
        effect.Initialize(victim, damage, hitAttribute, explosionRange, attacker, skill, onHitEntity);
        return effect;
    }

    public virtual void Initialize(Entity victim, Assets.Scripts.InGameModels.DamageInstance[] damage, HitAttribute hitAttribute, float explosionRange, Attacker attacker, Skill skill, System.Action<Entity> onHitEntity = null)
    {
        if(victim == null)
        {
            Debug.LogError("null victim");
        }

        BasicInitialize(victim.ShootTargetPos, damage, attacker, skill);

        this.victim = victim;
        this.hitAttribute = hitAttribute;
        this.explosionRange = explosionRange;
        this.onHitEntity = onHitEntity;
    }
    #endregion

    #region Callbacks
    protected override void OnExplodeAtPosition(Vector3 pos)
    {
        if (explosionRange > 0f)
        {
            // In splash mode the victim itself is hit only if it falls inside the area and passes
            // the same filter.
            List<Entity> inside = QuadTreeFinder.FindRect(pos.ToVec2XZ(), explosionRange, e => e.IsTargetable && e.Team != Attacker.Team && e.HasCategory(Attacker.AttackTargetCategories));

            foreach (Entity e in inside)
            {
                e.Controller.HandleHit(Attacker, damage, skill, hitAttribute);

                if (onHitEntity != null)
                    onHitEntity(e);
            }
        }
        else
        {
            // Nothing is hit when the victim reference has been cleared.
            if(victim == null)
            {
                return;
            }

            victim.Controller.HandleHit(Attacker, damage, skill, hitAttribute);

            if (onHitEntity != null)
                onHitEntity(victim);
        }
    }
    #endregion

    protected virtual void OnDestroy()
    {
        // Drops the callback so the destroyed bullet no longer holds on to it.
        onHitEntity = null;
    }
}
