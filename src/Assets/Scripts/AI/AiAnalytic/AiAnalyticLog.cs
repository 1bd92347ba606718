/*
 * One analytic log entry that pairs a summary with a graph target, the highlighted node ids and
 * the game time it was written.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.AI.AiAnalytic {
    public class AiAnalyticLog {
        public float time;
        public GraphTarget graphTarget;
        public LinkedList<int> highlightMap;
        public string summarization;
        public AiAnalyticLog() {
        }
        /// <summary>
        /// Overwrites every field and returns the same instance, so AnalyticAgent can recycle its
        /// oldest entry.
        /// </summary>
        internal AiAnalyticLog Update(GraphTarget graphTarget, LinkedList<int> highlightMap, string summarization) {
            time = Time.time;
            this.graphTarget = graphTarget;
            this.highlightMap = highlightMap;
            this.summarization = summarization;
            return this;
        }

    }

}
