/*
 * Boss view on top of CasterView that keeps the entity as a Boss after Initialize and clears the
 * remembered rotate direction each time the component is enabled.
 */
using UnityEngine;
using Core.InGameModels;

public class BossView : CasterView
{
    #region private vars
    private Boss boss;
    private int lastRotateDirection = 0;
    #endregion
    public Coroutine updateRotateDirectionCor { get; private set; }

    #region public methods
    public override void Initialize(Entity entity)
    {
        base.Initialize(entity);

        boss = entity as Boss;
    }

    protected override void OnEnable()
    {
        lastRotateDirection = 0;
        base.OnEnable();
    }
    #endregion
}
