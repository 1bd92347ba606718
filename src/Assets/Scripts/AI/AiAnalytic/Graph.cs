/*
 * Builds and extends one decision graph. Construct walks a fragment's raw nodes in order and
 * reuses or creates a node for each distinct content text. It links each node to the next under
 * the next node's flag and records visited ids as the highlight path. Transparent nodes are not
 * kept; their flag passes to the node after them. DebugGraph prints the graph depth-first from the
 * node whose content is START.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.AI.AiAnalytic {
    public class Graph {
        int id;//for uniqueId
        /// <summary>
        /// Keyed by content, so equal text in different fragments maps to one node, and edges
        /// accumulate across submissions.
        /// </summary>
        Dictionary<string, AbsNode> nodeDict;
        AbsNode root;
        /// <summary>
        /// Holds the nodes on the current RecursiveLog path, so a cycle stops the recursion.
        /// </summary>
        HashSet<AbsNode> logPath = new HashSet<AbsNode>();
        public AbsNode Root {
            get {
                // Looked up lazily and retried on each access until a START node exists.
                if (root == null) {
                    nodeDict.TryGetValue("START", out root);
                }
                return root;
            }
        }
        public Graph() {
            nodeDict = new Dictionary<string, AbsNode>();
        }
        public void DebugGraph() {
            AbsNode n;
            if (nodeDict.TryGetValue("START", out n)) {
                RecursiveLog(null, n, 0);
            }
            else {
                Debug.Log("No START was found");
            }
        }
        internal bool Construct(GraphFragment fragment, out LinkedList<int> highlightMap) {
            // An empty pool returns false with no highlight map.
            if (fragment.nodePool.items.First == null) {
                highlightMap = null;
                return false;
            }
            highlightMap = new LinkedList<int>();
            var rawNode = fragment.nodePool.items.First;
            while (rawNode != null) {
                // The walk stops at the first unused pooled item; any items after it are ignored.
                if (!rawNode.Value.isUsed) break;
                if (rawNode.Value.type == NodeType.Transparent) {
                    rawNode = rawNode.Next;
                    continue;
                }

                AbsNode from;
                if (!nodeDict.TryGetValue(rawNode.Value.content, out from)) {
                    if (rawNode.Value.type == NodeType.Process) {
                        nodeDict[rawNode.Value.content] = from = new ProcessNode(rawNode.Value.content);
                    }
                    else if (rawNode.Value.type == NodeType.Condition) {
                        nodeDict[rawNode.Value.content] = from = new ConditionNode(rawNode.Value.content);
                    }
                }
                highlightMap.AddLast(from.id);
                if (rawNode.Next != null && rawNode.Next.Value.isUsed) {
                    AbsNode to;
                    // Example: A, Transparent(flag No), B links A to B under flag No, and the walk
                    // resumes at B.
                    bool gotoMostInnerNode = rawNode.Next.Value.type == NodeType.Transparent;
                    var innerRawNode = rawNode.Next.Next;
                    if (gotoMostInnerNode) {
                        if (innerRawNode != null && innerRawNode.Value.isUsed) {
                            innerRawNode.Value.flag = rawNode.Next.Value.flag;
                        }
                        else {
                            // A transparent node with no used node after it aborts with false, but
                            // nodes and edges added so far stay in the graph.
                            return false;
                        }
                    }

                    var toRaw = gotoMostInnerNode ? innerRawNode.Value : rawNode.Next.Value;
                    if (!nodeDict.TryGetValue(toRaw.content, out to)) {
                        if (toRaw.type == NodeType.Process) {
                            nodeDict[toRaw.content] = to = new ProcessNode(toRaw.content);
                        }
                        else if (toRaw.type == NodeType.Condition) {
                            nodeDict[toRaw.content] = to = new ConditionNode(toRaw.content);
                        }
                    }
                    from.AddChild(to, toRaw.flag);
                    rawNode = gotoMostInnerNode ? innerRawNode : rawNode.Next;
                }
                else {
                    rawNode = rawNode.Next;
                }
            }
            return true;
        }
        /// <summary>
        /// Indents by depth and prints each node with its parent and flag. The node leaves logPath
        /// on the way back, so a node reached through another branch prints again.
        /// </summary>
        private void RecursiveLog(AbsNode parent, AbsNode node, int depthLevel) {
            if (node == null || !logPath.Add(node)) return;
            var log = string.Empty;
            for (int i = depthLevel; i-- > 0;) {
                log += "\t";
            }

            if (parent != null) {
                var childFlag = parent.CheckChildFlag(node);
                Debug.Log(log + node.id + ":" + node.content + " (parent: " + parent.content + ", flag= " + childFlag + ")");
            }
            else
                Debug.Log(log + node.id + ":" + node.content);

            int i1 = 0;
            foreach (var child in node.Children) {
                RecursiveLog(node, child, depthLevel + 1);
                i1++;
            }
            logPath.Remove(node);
        }
    }

}
