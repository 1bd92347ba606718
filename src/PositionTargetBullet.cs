/*
 * A bullet that flies to a fixed point and damages every targetable enemy of the attacker within
 * explosionRange. Obstacles are hit without checking the attacker's target categories, and every
 * hit uses HitAttribute.Normal. The overload that takes a single damage value wraps it in a
 * one-element array and forwards it. The explosion can shake the camera. The spawned effect is
 * either scaled uniformly by the range or passed to a scalable particle group.
 */
using Core.InGameControllers;
using Core.InGameModels;
using Core.InGameModels.Skills;
using QTree;
using System.Collections.Generic;
using UnityEngine;

public class PositionTargetBullet : Bullet
{
    public override BulletType Type
    {
        get { return BulletType.Area; }
    }

    #region Fields
    public bool explosionCamShake;
    public bool scaleExplosionByExplosionRange;
    public bool scaleExplosionPartcilesByExplosionRange;

    private Entity victim;
    private float explosionRange;
    private System.Action<Entity> onHitEntity;
    #endregion

    #region Inistantiate and Initialize Methods
    public virtual PositionTargetBullet InstantiateAndSend(Vector3 startPos, Vector3 targetPos, Assets.Scripts.InGameModels.DamageInstance damage, float explosionRange, Attacker attacker, Skill skill, System.Action<Entity> onHit = null, Quaternion? rotation = null)
    {
        // Wraps the single damage value so that both overloads share one initialization path.
        return InstantiateAndSend(startPos, targetPos, new Assets.Scripts.InGameModels.DamageInstance[] { damage }, explosionRange, attacker, skill, onHit, rotation);
    }

    public virtual PositionTargetBullet InstantiateAndSend(Vector3 startPos, Vector3 targetPos, Assets.Scripts.InGameModels.DamageInstance[] damage, float explosionRange, Attacker attacker, Skill skill, System.Action<Entity> onHit = null, Quaternion? rotation = null)
    {
        PositionTargetBullet effect = FXPoolController.CreateFxEffect(this, FXPoolController.Transform, startPos, rotation ?? Quaternion.identity);
        effect.Initialize(targetPos, damage, explosionRange, attacker, skill, onHit);
        return effect;
    }

    public virtual void Initialize(Vector3 targetPos, Assets.Scripts.InGameModels.DamageInstance[] damage, float explosionRange, Attacker attacker, Skill skill, System.Action<Entity> onHit)
    {
        BasicInitialize(targetPos, damage, attacker, skill);

        this.explosionRange = explosionRange;

        // Stored for this flight; OnDestroy clears it.
        onHitEntity = onHit;
    }
    #endregion

    #region Callbacks
    protected override void OnExplodeAtPosition(Vector3 pos)
    {
        // The query has no filter; team, targetability and category are checked in the loop below.
        List<Entity> inside = QuadTreeFinder.FindRect(pos.ToVec2XZ(), explosionRange);

        // The shake runs only when a camera controller exists in the scene.
        if (explosionCamShake && DestroyableSingleton<CameraController>.instance != null)
        {
            DestroyableSingleton<CameraController>.instance.Shake(0.5f, 0.3f);
        }

        foreach (Entity e in inside)
        {
            if (e.IsTargetable && e.Team != Attacker.Team)
            {
                // Obstacles are hit whatever the attacker's target categories are; other entities
                // must match those categories.
                if(e.IsObstacle || e.HasCategory(Attacker.AttackTargetCategories))
                {
                    e.Controller.HandleHit(Attacker, damage, skill, HitAttribute.Normal);
                    if (onHitEntity != null)
                        onHitEntity(e);
                }
            }
        }
    }

    protected override Transform SpawnExplosionEffect()
    {
        Transform t = base.SpawnExplosionEffect();

        if(t != null)
        {
            if(scaleExplosionByExplosionRange)
            {
                // Sets the effect's scale to the range on all axes, for example range 3 gives (3,
                // 3, 3). When both options are set, this one applies and the particle scaling is
                // skipped.
                t.localScale = new Vector3(explosionRange, explosionRange, explosionRange);
            }
            else if(scaleExplosionPartcilesByExplosionRange)
            {
                ScalabeParticleSystemGroup gr = t.GetComponent<ScalabeParticleSystemGroup>();
                // Particles are scaled only if the effect carries a ScalabeParticleSystemGroup.
                if (gr)
                {
                    gr.Scale(explosionRange);
                }
            }
            

        }
        return t;
    }
    #endregion

    protected virtual void OnDestroy()
    {
        // Drops the callback so the destroyed bullet no longer holds on to it.
        onHitEntity = null;
    }
}
