/*
 * Wraps a game entity so it can be passed as interpretation data to the expression calculator.
 */
using UnityEngine;

public class EntityInterpretationData : ZenleRix.ExpressionCalculator.IInterpretationData
{
    public Core.InGameModels.Entity entity;
    public EntityInterpretationData(Core.InGameModels.Entity entity)
    {
        this.entity = entity;
    }
}
