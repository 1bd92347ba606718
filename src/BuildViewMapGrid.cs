/*
 * Draws a build-mode overlay that follows the selected map element and tints each cell by whether
 * the map field under it is occupied. One static Current is shared by all subclasses. When it is
 * null, the getter looks it up as the first active child under BuildManager's grid container,
 * callers can replace it through the setter, and destroying any instance clears it. Subclasses
 * call SetTarget or Set2x2Target, then ColorizeField for each cell.
 */
using System.Linq;
using Core;
using UnityEngine;


public abstract class BuildViewMapGrid : MonoBehaviour
{

    protected MapGridElement currentGridElement;

    private static BuildViewMapGrid current;

    public static BuildViewMapGrid Current
    {
        // If no child is active, FirstOrDefault yields null, so Current stays null and the search
        // runs again on the next access.
        get { return current ?? (current = BuildManager.instance.buildViewMapGrids.GetComponentsInChildren<BuildViewMapGrid>(true).FirstOrDefault(p => p.gameObject.activeSelf)); }
        set { current = value; }
    }

    public abstract MapGridType GridType { get; }

    public void Enable()
    {
        gameObject.SetActive(true);
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public virtual void SetTarget(MapGridElement element)
    {
        Enable();
        currentGridElement = element;
        transform.position = element.Position;
    }

    /// <summary>
    /// Unlike SetTarget, this leaves the overlay's position unchanged.
    /// </summary>
    public virtual void Set2x2Target(MapGridElement element)
    {
        Enable();
        currentGridElement = element;
    }

    protected void ColorizeField(Vector2 coordinates, MeshRenderer renderer)
    {
        IMapGridField field = null;
        Vector2Int cords = (Vector2Int)coordinates;
        // Negative coordinates, or coordinates past either dimension of the jagged Fields array,
        // leave field null, so that cell is tinted disabled.
        if (cords.x >= 0 && cords.y >= 0 && MapGrid.instance.Fields.Length > cords.x && MapGrid.instance.Fields[cords.x].Length > cords.y)
        {
            field = MapGrid.instance.Fields[cords.x][cords.y];
        }
        // Only occupant fields get the enabled colour. Every other field type, and a missing
        // field, gets the disabled colour.
        if (field != null && field.GridFieldType == GridFieldType.occupant)
        {
            ColorizeEnabled(renderer);
        }
        else
        {
            ColorizeDisabled(renderer);
        }
    }

    protected void ColorizeFieldAsMiddle(MeshRenderer renderer)
    {
        ColorizeEnabled(renderer, isMiddleCell: true);
    }

    protected void ColorizeEnabled(MeshRenderer renderer, bool isMiddleCell = false)
    {
        renderer.material.color = isMiddleCell ? BuildManager.instance.enabledColorMidCell : BuildManager.instance.enabledColor;
    }

    protected void ColorizeDisabled(MeshRenderer renderer)
    {
        renderer.material.color = BuildManager.instance.disabledColor;
    }

    /// <summary>
    /// Clears the shared reference so the next Current access runs the search again.
    /// </summary>
    private void OnDestroy()
    {
        current = null;
    }
}
