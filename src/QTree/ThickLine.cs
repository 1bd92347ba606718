using System.Collections.Generic;
using UnityEngine;

namespace QTree
{
	/// <summary>
	/// A line segment of a given width as a four-corner polygon on the ground plane, corners in
	/// order around it: begin and end shifted to one side by half the width, then end and begin
	/// shifted to the other side.
	/// </summary>
	public class ThickLine : List<Vector2>
	{
		public ThickLine(Vector2 begin, Vector2 end, float width)
			: base(4)
		{
			Begin = begin;
			End = end;
			Width = width;

			Vector2 direction = end - begin;
			Vector2 side = new Vector2(-direction.y, direction.x).normalized * (width * 0.5f);

			Add(begin + side);
			Add(end + side);
			Add(end - side);
			Add(begin - side);
		}

		public Vector2 Begin { get; private set; }
		public Vector2 End { get; private set; }
		public float Width { get; private set; }
	}
}
