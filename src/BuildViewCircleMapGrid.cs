using UnityEngine;

/// <summary>
/// Grid overlay of cells laid out in a circle around the edited element: each cell is coloured by
/// the MapGrid cell under it, the element's own cell as the middle one.
/// </summary>
public class BuildViewCircleMapGrid : BuildViewMapGrid
{
	private BuildViewHexMapGridField[] gridFields;

	public override MapGridType GridType
	{
		get { return MapGridType.Circle; }
	}

	public override void SetTarget(MapGridElement element)
	{
		base.SetTarget(element);

		Vector2 elementField = MapGrid.instance.FindClosestField(element.Position, MapGrid.instance.fieldSize * 0.5f);
		foreach (BuildViewHexMapGridField field in gridFields)
		{
			Vector2 fieldPos = MapGrid.instance.FindClosestField(field.transform.position, MapGrid.instance.fieldSize * 0.5f);
			if (fieldPos == elementField)
			{
				ColorizeFieldAsMiddle(field.renderer);
			}
			else if (fieldPos == element.MapGridPosition)
			{
				ColorizeEnabled(field.renderer, false);
			}
			else
			{
				ColorizeField(fieldPos, field.renderer);
			}
		}
	}

	private void Awake()
	{
		gridFields = GetComponentsInChildren<BuildViewHexMapGridField>(true);
	}
}
