/*
 * Wraps a root QuadTreeNode covering a fixed rectangle and keeps each Entity's SavedInQTreeRect
 * equal to the rectangle it was last stored under. Insert and UpdateItem ignore entities whose
 * rectangle is not inside the root bounds, and Remove resets the saved rectangle to default.
 * Queries, counting and ForEach pass straight to the root node.
 */
using Core.InGameModels;
using System;
using System.Collections.Generic;

namespace QTree {
    public class QuadTree {

        public delegate void QTAction(QuadTreeNode obj);

        private QuadTreeNode m_root;
        private BoundingRect m_rectangle;

        public QuadTree(BoundingRect rectangle) {
            m_rectangle = rectangle;
            m_root = new QuadTreeNode(m_rectangle, null);
        }

        public int Count {
            get {
                return m_root.Count;
            }
        }

        public void Insert(Entity item)
        {
            if (!m_root.Bounds.Contains(item.BoundingRectangle))
            {
                return;
            }

            m_root.Insert(item);
            item.SavedInQTreeRect = item.BoundingRectangle;
        }

        public void Remove(Entity item)
        {
            m_root.Remove(item);
            item.SavedInQTreeRect = default(BoundingRect);
        }

        public void UpdateItem(Entity item)
        {
            // SavedInQTreeRect is refreshed after each update, so this early exit only triggers
            // against the rect last stored in the tree.
            if (item.SavedInQTreeRect == item.BoundingRectangle)
            {
                return;
            }

            // An entity that has moved outside the root bounds keeps its old place in the tree and
            // its old saved rectangle, so the next call tries again.
            if (!m_root.Bounds.Contains(item.BoundingRectangle))
            {
                return;
            }

            m_root.Update(item);
            item.SavedInQTreeRect = item.BoundingRectangle;
        }

        public List<Entity> Query(BoundingRect area)
        {
            var Result = m_root.Query(area);
            return Result;
        }

        public List<Entity> Query(BoundingRect area, Func<Entity, bool> filter)
        {
            return m_root.Query(area, filter);
        }

        public List<Entity> DebugQuery(BoundingRect area, ref List<Entity> missedList, ref List<BoundingRect> searchList)
        {
            // The ref lists are replaced with fresh ones before the node fills them, so the
            // caller's previous lists are never appended to.
            missedList = new List<Entity>();
            searchList = new List<BoundingRect>();
            var Result = m_root.DebugQuery(area, ref missedList, ref searchList);
            return Result;
        }

        public void ForEach(QTAction action)
        {
            m_root.ForEach(action);
        }
    }
}
