/*
 * A Fitness-type draggable item that is simply destroyed when dropped onto a dragon, and whose
 * free drop spot is moved off grid fields that are not Free.
 */
using Core.Enums;
using UnityEngine;

[SelectionBase]
public class FitnessDummy : GuardianInteractionEntityView
{
    public sealed override IType Type { get { return IType.Fitness; } }

    protected override void OnInteractInternal(DragonView guardian)
    {
        Destroy(gameObject);
    }
    protected override Vector3 CalculateFreeDropPosition(Vector3 baseTargetPos)
    {
        Vector3 realTargetPosition = base.CalculateFreeDropPosition(baseTargetPos);

        // Without a MapGrid instance, the navmesh point from the base class is used unchanged.
        if (DestroyableSingleton<MapGrid>.instance)
        {
            //First find in which field we are, to avoid finding closest position to walls and 'out of bounds' tiles
            Vector2 f = DestroyableSingleton<MapGrid>.instance.FindClosestField(realTargetPosition);
            IMapGridField field = DestroyableSingleton<MapGrid>.instance.Fields[(int)f.x][(int)f.y];
            // If the navmesh point falls in a non-Free field, the closest grid position is used
            // instead. When none is found, the item goes back to where it was picked up.
            if (field.GridFieldType != MapGridFieldType.Free)
            {
                Vector3 tmpPoint;
                bool res = DestroyableSingleton<MapGrid>.instance.FindClosestFieldPos(realTargetPosition, out tmpPoint, true);
                if (res)
                    return tmpPoint;
                else
                    return startPickupPosition;

            }
        }
        return realTargetPosition;
    }
}
