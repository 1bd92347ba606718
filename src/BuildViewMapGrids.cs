/*
 * Switches which of three preset overlays is Current. It hides the previous one, assigns the
 * requested one, re-reads the map fields, and retargets the new overlay on the element being
 * edited, if there is one. The parameterless overload cycles Circle → Hex → Quad → Circle.
 */
using Core;
using UnityEngine;

public class BuildViewMapGrids : MonoBehaviour
{
    public BuildViewCircleMapGrid circleMapGrid;
    public BuildViewHexMapGrid hexMapGrid;
    public BuildViewQuadMapGrid quadMapGrid;

    public MapGridType SwitchGridType(MapGridType gridType)
    {
        if (BuildViewMapGrid.Current != null)
        {
            BuildViewMapGrid.Current.Disable();
        }
        // A type with no matching case keeps the just-disabled overlay as Current.
        switch (gridType)
        {
            case MapGridType.Circle:
                BuildViewMapGrid.Current = circleMapGrid;
                break;
            case MapGridType.Hex:
                BuildViewMapGrid.Current = hexMapGrid;
                break;
            case MapGridType.Quad:
                BuildViewMapGrid.Current = quadMapGrid;
                break;
        }
        // Fields are refreshed before SetTarget because SetTarget's colouring reads
        // MapGrid.instance.Fields.
        MapGrid.instance.RetrieveFields();
        if(BuildManager.instance.CurrentEditedBuildView)
        {
            BuildViewMapGrid.Current.SetTarget(BuildManager.instance.CurrentEditedBuildView);
        }
        return BuildViewMapGrid.Current.GridType;
    }

    public MapGridType SwitchGridType()
    {
        if(BuildViewMapGrid.Current.GridType == MapGridType.Circle)
        {
            return SwitchGridType(MapGridType.Hex);
        }
        if(BuildViewMapGrid.Current.GridType == MapGridType.Hex)
        {
            return SwitchGridType(MapGridType.Quad);
        }
        // Quad, and any type other than Circle or Hex, wraps round to Circle.
        return SwitchGridType(MapGridType.Circle);
    }
}
