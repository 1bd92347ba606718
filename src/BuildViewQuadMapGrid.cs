/*
 * Overlay for the quad grid: a 3×3 block of cell renderers centred on the targeted element.
 * SetTarget first moves and enables the overlay through the base call. It then tints each renderer
 * from the map field at the matching offset of the element's grid position. A y offset of +1 is
 * the top row, -1 the bottom row, an x offset of -1 the left column and +1 the right column.
 */
using UnityEngine;

public class BuildViewQuadMapGrid : BuildViewMapGrid
{
    public MeshRenderer topLeft, top, topRight;
    public MeshRenderer midLeft, mid, midRight;
    public MeshRenderer botLeft, bot, botRight;

    public override MapGridType GridType
    {
        get { return MapGridType.Quad; }
    }

    public override void SetTarget(MapGridElement buildView)
    {
        base.SetTarget(buildView);
        // The centre uses the same occupancy check as its neighbours, not the middle-cell colour.
        // For example, for an element at (0,0), topLeft reads (-1,1), fails the bounds check and
        // is tinted disabled.
        this.ColorizeField(buildView.MapGridPosition, this.mid);
        this.ColorizeField(new Vector2(buildView.MapGridPosition.x - 1, buildView.MapGridPosition.y + 1), this.topLeft);
        this.ColorizeField(new Vector2(buildView.MapGridPosition.x, buildView.MapGridPosition.y + 1), this.top);
        this.ColorizeField(new Vector2(buildView.MapGridPosition.x + 1, buildView.MapGridPosition.y + 1), this.topRight);
        this.ColorizeField(new Vector2(buildView.MapGridPosition.x - 1, buildView.MapGridPosition.y), this.midLeft);
        this.ColorizeField(new Vector2(buildView.MapGridPosition.x + 1, buildView.MapGridPosition.y), this.midRight);
        this.ColorizeField(new Vector2(buildView.MapGridPosition.x - 1, buildView.MapGridPosition.y - 1), this.botLeft);
        this.ColorizeField(new Vector2(buildView.MapGridPosition.x, buildView.MapGridPosition.y - 1), this.bot);
        this.ColorizeField(new Vector2(buildView.MapGridPosition.x + 1, buildView.MapGridPosition.y - 1), this.botRight);
    }
}
