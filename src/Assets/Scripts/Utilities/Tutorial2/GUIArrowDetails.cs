using System;

namespace Assets.Scripts.Utilities.Tutorial2
{
	/// <summary>
	/// How the tutorial arrow pointer is turned: where it points and from which side it comes,
	/// which decides the side its curve bends to.
	/// </summary>
	[Serializable]
	public class GUIArrowDetails
	{
		public enum Direction
		{
			Down,
			Up,
			Right,
			Left
		}

		public enum OriginDirection
		{
			FromLeft,
			FromRight
		}

		/// <summary>
		/// Used when a pointer has no details: pointing down, coming from the left.
		/// </summary>
		public static readonly GUIArrowDetails defaultArrow = new GUIArrowDetails();

		public Direction direction;
		public OriginDirection originDirection;

		public GUIArrowDetails(Direction direction = Direction.Down, OriginDirection originDirection = OriginDirection.FromLeft)
		{
			this.direction = direction;
			this.originDirection = originDirection;
		}
	}
}
