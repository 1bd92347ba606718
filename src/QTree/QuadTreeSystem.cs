using UnityEngine;

namespace QTree
{
	/// <summary>
	/// Scene object of a battle map that holds the entity quad tree. Entities add themselves to it
	/// after post-initialisation and keep their place updated while they move; QuadTreeFinder
	/// queries it. The tree covers the area given by leftBottom and size on the ground plane
	/// (world X and Z); entities outside it are not tracked.
	/// </summary>
	public class QuadTreeSystem : MonoBehaviour
	{
		public static QuadTreeSystem instance { get; private set; }

		public Vector2 leftBottom = new Vector2(-1000f, -1000f);
		public Vector2 size = new Vector2(2000f, 2000f);

		private QuadTree quadTree;

		public QuadTree QuadTree
		{
			get
			{
				if (quadTree == null)
				{
					quadTree = new QuadTree(new BoundingRect(leftBottom.x, leftBottom.y, size.x, size.y));
				}
				return quadTree;
			}
		}

		protected virtual void Awake()
		{
			if (instance != null && instance != this)
			{
				Debug.LogWarning("Second QuadTreeSystem in the scene, the first one stays in use: " + name);
				return;
			}
			instance = this;
		}

		protected virtual void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}

		private void OnDrawGizmosSelected()
		{
			if (quadTree == null)
			{
				return;
			}
			Gizmos.color = Color.cyan;
			quadTree.ForEach(node =>
			{
				Vector2 center = node.Bounds.Center;
				Gizmos.DrawWireCube(new Vector3(center.x, 0f, center.y), new Vector3(node.Bounds.width, 0.1f, node.Bounds.height));
			});
		}
	}
}
