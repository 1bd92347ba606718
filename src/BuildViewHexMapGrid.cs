/*
 * Shows a hex-grid overlay of tiles around a building being placed, in either a one-field or a
 * two-by-two layout, showing one layout and hiding the other. Awake caches each layout's tile
 * components so both Set methods can loop over them. Each tile's world position is snapped to its
 * nearest hex field within half a field size and compared with the building's fields. Matching
 * tiles get the middle coloring and the others are colored per field. The base setup runs before
 * any coloring.
 */
using System.Linq;
using UnityEngine;

public class BuildViewHexMapGrid : BuildViewMapGrid {

    public GameObject grid1x1;
    public GameObject grid2x2;

    private BuildViewHexMapGridField[] gridFields1x1;
    private BuildViewHexMapGridField[] gridFields2x2;

    public override MapGridType GridType {
        get { return MapGridType.Hex; }
    }

    public override void SetTarget(MapGridElement buildView) {
        grid2x2.SetActive(false);

        base.SetTarget(buildView);
        // The building's own field, which its tile compares against to get the middle coloring.
        var buildingFieldPos = MapGrid.instance.FindClosestField(buildView.Position, MapGrid.instance.fieldSize * 0.5f);
        foreach (var field in gridFields1x1) {
            Vector3 gridFieldPos = field.transform.position;
            Vector2 hexFieldPos = MapGrid.instance.FindClosestField(gridFieldPos, MapGrid.instance.fieldSize * 0.5f);
            if (hexFieldPos == buildingFieldPos) {
                ColorizeFieldAsMiddle(field.renderer);
            }
            else if (hexFieldPos == buildView.MapGridPosition) {
                ColorizeEnabled(field.renderer, false);
            }
            else {
                ColorizeField(hexFieldPos, field.renderer);
            }
        }
        grid1x1.SetActive(true);
    }



    public override void Set2x2Target(MapGridElement element) {
        grid1x1.SetActive(false);

        base.Set2x2Target(element);

        var pos = MapGrid.instance.FindClosestLeftFieldFor2X2(element.Position);

        // The overlay moves before tile positions are read, so the tiles snap to fields around the
        // new footprint.
        transform.position = MapGrid.instance.FieldCoordinatesToPos(pos);

        // The list is read once per tile, so it is built a single time up front.
        var buildingUsedSlots =
            BuildableEnvironment.CalculateUsedSlotsAtGrid(pos, 2, 2)
                .ToList();
        foreach (var field in gridFields2x2) {
            Vector3 gridFieldPos = field.transform.position;
            Vector2 hexFieldPos = MapGrid.instance.FindClosestField(gridFieldPos, MapGrid.instance.fieldSize * 0.5f);

            bool isMiddle = false;
            // Every used slot is checked even after a match, which only repeats the middle
            // coloring.
            foreach (var usedSlot in buildingUsedSlots) {
                if (hexFieldPos == usedSlot) {
                    isMiddle = true;
                    ColorizeFieldAsMiddle(field.renderer);
                }
            }
            if (!isMiddle) {
                ColorizeField(hexFieldPos, field.renderer);
            }
        }

        grid2x2.SetActive(true);
    }

    private void Awake() {
        // Passing true also finds tiles under a layout that is currently hidden.
        gridFields1x1 = grid1x1.GetComponentsInChildren<BuildViewHexMapGridField>(true);
        gridFields2x2 = grid2x2.GetComponentsInChildren<BuildViewHexMapGridField>(true);
    }

}
