/*
 * Collects analytic log entries for AI decisions. Callers fetch a GraphFragment per target and
 * record into it. EndAndSubmitGraphFragment then merges the fragment into the shared
 * GraphCollector graph and logs the highlighted path with a summary, while DirectLog bypasses
 * graphs. Entries go into a linked list capped by the AIAnalytic singleton's maxLogCount.
 */
using System.Collections.Generic;

namespace Assets.Scripts.AI.AiAnalytic {
    public class AnalyticAgent {
        /// <summary>
        /// Use Direct Log for NoGraph UI root
        /// </summary>
        public LinkedList<AiAnalyticLog> Log { get; private set; }
        public AnalyticAgent() {
            graphFragments = new Dictionary<GraphTarget, GraphFragment>();
            Log = new LinkedList<AiAnalyticLog>();
        }

        /// <summary>
        /// Does not create graph and does not show on graph tree root. 
        /// </summary>
        /// <param name="summarization">A summarization text</param>
        public void DirectLog(string summarization) {
            AddLog(GraphTarget.NoGraph, summarization);
        }
        Dictionary<GraphTarget, GraphFragment> graphFragments;
        /// <summary>
        /// Gets a graphFragment and starts it if it is not started yet.
        /// </summary>
        public GraphFragment GraphFragment(GraphTarget t) {
            // NoGraph only logs an error; execution continues and a fragment is still created for
            // it.
            if (t == GraphTarget.NoGraph) {
                UnityEngine.Debug.LogError("Use direct log");
            }
            GraphFragment fragment;
            if (!graphFragments.TryGetValue(t, out fragment)) {
                graphFragments[t] = fragment = new GraphFragment();
            }
            if (!fragment.IsStarted)
                fragment.Start();
            return fragment;
        }

        /// <summary>
        /// GraphFragment must have been called for t first, or the dictionary indexer throws
        /// KeyNotFoundException. The fragment is ended whether or not construction succeeded.
        /// </summary>
        public void EndAndSubmitGraphFragment(GraphTarget t, string summarization) {
            var fragment = graphFragments[t];
            LinkedList<int> highlightMap;
            if (StaticSingleton<GraphCollector>.Instance.ConstructGraph(t, fragment, out highlightMap)) {
                AddLog(t, summarization, highlightMap);
            }
            fragment.End();
        }
        bool enabled;
        internal void Enable(bool t = true) {
            enabled = t;
        }
        void AddLog(GraphTarget t, string summarization, LinkedList<int> highlightMap = null) {
            // Without an AIAnalytic instance, nothing is logged.
            if (Singleton<AIAnalytic>.instance == null)
                return;
            // Recycling starts only once Count exceeds maxLogCount. With maxLogCount 3 the list
            // grows to 4 and stays there, and each new entry reuses the oldest one, moved to the
            // end. Zero or less leaves the list unbounded.
            if (Singleton<AIAnalytic>.instance.maxLogCount > 0 && Log.Count > Singleton<AIAnalytic>.instance.maxLogCount) {
                var firstItem = Log.First.Value;
                Log.RemoveFirst();
                firstItem.Update(t, highlightMap, summarization);
                Log.AddLast(firstItem);
            }
            else {
                Log.AddLast(new AiAnalyticLog().Update(t, highlightMap, summarization));
            }
        }
    }


}
