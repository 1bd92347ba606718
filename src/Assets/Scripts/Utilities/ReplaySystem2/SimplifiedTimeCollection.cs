/*
 * Wraps a list of timestamped items sorted by ascending Time and hands out, call by call, each new
 * run of items whose time has been reached. A private cursor remembers the last index handed out,
 * so each item is reported at most once and the scan never restarts.
 */
using System.Collections.Generic;
using Assets.Scripts.Utilities.ReplaySystem2.Structures;
using UnityEngine;

namespace Assets.Scripts.Utilities.ReplaySystem2
{
    public class SimplifiedTimeCollection<T> where T : class, IHasTimeStamp
    {
        private List<T> set;

        /// <summary>
        /// Index of the last item already returned; -1 means none yet, so the first scan begins at
        /// index 0.
        /// </summary>
        private int _lastClosestIndex;

        public SimplifiedTimeCollection(List<T> set)
        {
            if (set == null)
            {
                Debug.LogError("Set == null, check pls ");
            }
            this.lastClosestIndex = -1;
            this.set = set;
        }

        public T LastInCollection
        {
            get { return set.Count > 0 ? set[Count - 1] : null; }
        }

        ///#Unity Connection code#
        public T this[int i]
        {
            get { return set[i]; }
        }

        ///#Unity Connection code#
        public int Count
        {
            get { return set.Count; }
        }

        private int lastClosestIndex
        {
            get
            {
                return _lastClosestIndex;
            }
            set
            {
                _lastClosestIndex = value;
            }
        }

        /// <summary>
        /// retrieve the index of items which contains all items begining from the last time has been called, to the new value
        /// </summary>
        public Pair<int, int> GetIndexOfItemsFromLastTimeTo(float time_inclusive, bool showLog = false)
        {
            Pair<int, int> indexParis = new Pair<int, int>(0, 0);
            bool startPointExists = false;

            // Scans forward from just after the cursor and stops at the first item later than
            // time_inclusive. Example: times 0.5, 1.0, 2.0 with cursor -1 and time 1.5 give (0, 2)
            // and leave the cursor at 1; a later call with 2.5 gives (2, 1).
            for (int i = set.Count, j = lastClosestIndex + 1; j < i; j++)
            {
                if (set[j].Time > time_inclusive)
                {
                    break;
                }
                if (!startPointExists)
                {
                    indexParis.val1 = j;
                    startPointExists = true;
                    indexParis.val2 = 0;
                }
                indexParis.val2++;
                lastClosestIndex = j;
            }
            // A count of 0 in val2 means nothing new; val1 is then 0 and points at no item.
            return indexParis;
        }
    }
}
