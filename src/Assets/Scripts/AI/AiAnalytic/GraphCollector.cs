/*
 * Keeps one Graph per GraphTarget, created on first request and shared through the static
 * singleton, so every fragment submitted for a target merges into the same graph.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.AI.AiAnalytic {
    // =================================================
    // Manages graphs. graphs -- key target : value graph
    // graph is updated by this object.
    //==================================================
    public class GraphCollector : StaticSingleton<GraphCollector> {
        Dictionary<GraphTarget, Graph> graphs;
        public GraphCollector() {
            graphs = new Dictionary<GraphTarget, Graph>();
        }

        public Graph GetGraph(GraphTarget t) {
            Graph graph;
            if (!graphs.TryGetValue(t, out graph)) {
                graphs[t] = graph = new Graph();
            }
            return graph;
        }

        /// <summary>
        /// Forwards to that target's Graph.Construct and returns its success flag and highlight
        /// map.
        /// </summary>
        internal bool ConstructGraph(GraphTarget t, GraphFragment fragment, out LinkedList<int> highlightMap) {
            var graph = GetGraph(t);
            return graph.Construct(fragment, out highlightMap);
        }

    }

}
