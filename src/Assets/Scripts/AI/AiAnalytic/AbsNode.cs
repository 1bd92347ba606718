/*
 * Base for analytic graph nodes: each holds its text, a sequential id and drawing state, and
 * subclasses define how children are stored and flagged.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.AI.AiAnalytic {
    public abstract class AbsNode {
        public abstract IEnumerable<AbsNode> Children { get; }
        public string content;
        public int id;
        /// <summary>
        /// Temp variable to use in drawing graph
        /// </summary>
        public bool drawFlag;
        public Rect rect;
        static int counter;

        public AbsNode(string content) {
            // Ids come from one static counter that all subclasses and all graphs share.
            id = counter++;
            this.content = content;
        }
        public abstract void AddChild(AbsNode child, NodeFlag childFlag);
        public virtual NodeFlag CheckChildFlag(AbsNode child) {
            return NodeFlag.NoFlag;
        }
    }

}
