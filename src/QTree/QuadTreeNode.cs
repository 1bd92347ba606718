using System;
using System.Collections.Generic;
using Core.InGameModels;

namespace QTree
{
	/// <summary>
	/// A node of the entity quad tree. An entity is kept in the deepest node whose bounds hold its
	/// whole BoundingRectangle; a node splits into four quarters once it holds more than
	/// MaxItems entities (down to MaxDepth), and entities that straddle the quarters stay in it.
	/// The root keeps a map from entity to node shared by the whole tree, so removing or moving an
	/// entity does not need its old rectangle.
	/// </summary>
	public class QuadTreeNode
	{
		public const int MaxItems = 8;
		public const int MaxDepth = 8;

		private readonly List<Entity> items = new List<Entity>();
		private readonly Dictionary<Entity, QuadTreeNode> owners;
		private readonly int depth;
		private QuadTreeNode[] children;
		private int count;

		public QuadTreeNode(BoundingRect bounds, QuadTreeNode parent)
		{
			Bounds = bounds;
			Parent = parent;
			depth = parent == null ? 0 : parent.depth + 1;
			owners = parent == null ? new Dictionary<Entity, QuadTreeNode>() : parent.owners;
		}

		public BoundingRect Bounds { get; private set; }

		public QuadTreeNode Parent { get; private set; }

		/// <summary>
		/// Entities in this node and all nodes below it.
		/// </summary>
		public int Count
		{
			get { return count; }
		}

		/// <summary>
		/// Adds the entity below this node; an entity already in the tree is moved. The rectangle
		/// should lie inside Bounds; one that does not stays in this node.
		/// </summary>
		public void Insert(Entity item)
		{
			if (owners.ContainsKey(item))
			{
				Remove(item);
			}
			InsertInternal(item, item.BoundingRectangle);
		}

		/// <summary>
		/// Takes the entity out of the tree; does nothing for an entity not in it.
		/// </summary>
		public void Remove(Entity item)
		{
			QuadTreeNode owner;
			if (!owners.TryGetValue(item, out owner))
			{
				return;
			}
			owners.Remove(item);
			owner.items.Remove(item);
			for (QuadTreeNode node = owner; node != null; node = node.Parent)
			{
				node.count--;
			}
			owner.CollapseUpwards();
		}

		/// <summary>
		/// Moves the entity to the node that fits its current BoundingRectangle. An entity not in
		/// the tree (never inserted, or removed at its death) stays out of it.
		/// </summary>
		public void Update(Entity item)
		{
			BoundingRect rect = item.BoundingRectangle;
			QuadTreeNode owner;
			if (!owners.TryGetValue(item, out owner))
			{
				return;
			}
			if (owner.Bounds.Contains(rect) && owner.ChildFor(rect) == null)
			{
				return;
			}

			Remove(item);
			QuadTreeNode start = this;
			while (start.Parent != null && !start.Bounds.Contains(rect))
			{
				start = start.Parent;
			}
			start.InsertInternal(item, rect);
		}

		public List<Entity> Query(BoundingRect area)
		{
			List<Entity> result = new List<Entity>();
			QueryInternal(area, null, result);
			return result;
		}

		public List<Entity> Query(BoundingRect area, Func<Entity, bool> filter)
		{
			List<Entity> result = new List<Entity>();
			QueryInternal(area, filter, result);
			return result;
		}

		/// <summary>
		/// Like Query, and also lists the entities tested but not overlapping (missedList) and the
		/// bounds of every node searched (searchList).
		/// </summary>
		public List<Entity> DebugQuery(BoundingRect area, ref List<Entity> missedList, ref List<BoundingRect> searchList)
		{
			List<Entity> result = new List<Entity>();
			DebugQueryInternal(area, result, missedList, searchList);
			return result;
		}

		/// <summary>
		/// Calls action for this node and every node below it, parents first.
		/// </summary>
		public void ForEach(QuadTree.QTAction action)
		{
			action(this);
			if (children != null)
			{
				for (int i = 0; i < children.Length; i++)
				{
					children[i].ForEach(action);
				}
			}
		}

		private void InsertInternal(Entity item, BoundingRect rect)
		{
			QuadTreeNode node = this;
			while (true)
			{
				node.count++;
				if (node.children == null && node.items.Count >= MaxItems && node.depth < MaxDepth)
				{
					node.Split();
				}
				QuadTreeNode child = node.ChildFor(rect);
				if (child == null)
				{
					break;
				}
				node = child;
			}
			node.items.Add(item);
			owners[item] = node;
		}

		private QuadTreeNode ChildFor(BoundingRect rect)
		{
			if (children == null)
			{
				return null;
			}
			for (int i = 0; i < children.Length; i++)
			{
				if (children[i].Bounds.Contains(rect))
				{
					return children[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Makes the four quarters and pushes down the entities that fit one of them.
		/// </summary>
		private void Split()
		{
			float halfWidth = Bounds.width * 0.5f;
			float halfHeight = Bounds.height * 0.5f;
			children = new[]
			{
				new QuadTreeNode(new BoundingRect(Bounds.x, Bounds.y, halfWidth, halfHeight), this),
				new QuadTreeNode(new BoundingRect(Bounds.x + halfWidth, Bounds.y, halfWidth, halfHeight), this),
				new QuadTreeNode(new BoundingRect(Bounds.x, Bounds.y + halfHeight, halfWidth, halfHeight), this),
				new QuadTreeNode(new BoundingRect(Bounds.x + halfWidth, Bounds.y + halfHeight, halfWidth, halfHeight), this)
			};

			for (int i = items.Count - 1; i >= 0; i--)
			{
				Entity item = items[i];
				QuadTreeNode child = ChildFor(item.BoundingRectangle);
				if (child != null)
				{
					items.RemoveAt(i);
					child.items.Add(item);
					child.count++;
					owners[item] = child;
				}
			}
		}

		/// <summary>
		/// Drops the quarters of every node from here up whose subtree has become small enough to
		/// live in the node itself.
		/// </summary>
		private void CollapseUpwards()
		{
			for (QuadTreeNode node = this; node != null; node = node.Parent)
			{
				if (node.children != null && node.count <= MaxItems / 2)
				{
					node.Gather(node.items);
					node.children = null;
				}
			}
		}

		private void Gather(List<Entity> into)
		{
			if (children == null)
			{
				return;
			}
			for (int i = 0; i < children.Length; i++)
			{
				QuadTreeNode child = children[i];
				child.Gather(child.items);
				for (int j = 0; j < child.items.Count; j++)
				{
					into.Add(child.items[j]);
					owners[child.items[j]] = this;
				}
				child.items.Clear();
				child.children = null;
				child.count = 0;
			}
		}

		private void QueryInternal(BoundingRect area, Func<Entity, bool> filter, List<Entity> result)
		{
			if (count == 0 || !Bounds.Intersects(area))
			{
				return;
			}
			for (int i = 0; i < items.Count; i++)
			{
				Entity item = items[i];
				if (item.BoundingRectangle.Intersects(area) && (filter == null || filter(item)))
				{
					result.Add(item);
				}
			}
			if (children != null)
			{
				for (int i = 0; i < children.Length; i++)
				{
					children[i].QueryInternal(area, filter, result);
				}
			}
		}

		private void DebugQueryInternal(BoundingRect area, List<Entity> result, List<Entity> missedList, List<BoundingRect> searchList)
		{
			if (count == 0 || !Bounds.Intersects(area))
			{
				return;
			}
			searchList.Add(Bounds);
			for (int i = 0; i < items.Count; i++)
			{
				Entity item = items[i];
				if (item.BoundingRectangle.Intersects(area))
				{
					result.Add(item);
				}
				else
				{
					missedList.Add(item);
				}
			}
			if (children != null)
			{
				for (int i = 0; i < children.Length; i++)
				{
					children[i].DebugQueryInternal(area, result, missedList, searchList);
				}
			}
		}
	}
}
