/*
 * Reuses objects across cycles. Pop hands out the stored items in order and only creates and
 * appends a new one once those run out. ResetAll resets every item and rewinds to the first.
 */
using System.Collections.Generic;
using Core;

namespace ZenleRix
{
    public class LinkedListPool<T> where T : IResetable, new()
    {
        /// <summary>
        /// The next node to reuse. It is null after construction and after the last node has been
        /// handed out.
        /// </summary>
        LinkedListNode<T> current;

        public LinkedList<T> items { get; private set; }

        public LinkedListPool()
        {
            items = new LinkedList<T>();
            current = null;
        }

        /// <summary>
        /// During the first cycle every Pop allocates. After ResetAll, existing items are handed
        /// out before any new ones are created.
        /// </summary>
        public T Pop()
        {
            if (current != null)
            {
                T ret = current.Value;
                current = current.Next;
                return ret;
            }
            else
            {
                T ret = new T();
                items.AddLast(ret);
                return ret;
            }
        }

        public void ResetAll()
        {
            foreach(T item in items)
            {
                item.Reset();
            }
            // For an empty list First is null, so the next Pop simply allocates.
            current = items.First;
        }
    }
}
