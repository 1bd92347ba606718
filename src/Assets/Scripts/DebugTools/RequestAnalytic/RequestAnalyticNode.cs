/*
 * Nodes for a request timeline graph, each recording a request, key, time and flag. A StartNode
 * holds a following start node and an end node, picked by the added node's flag. An EndNode holds
 * one child and a success result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Assets.Scripts.DebugTools.RequestAnalytic {
    public abstract class RequestAnalyticNode {
        public abstract IEnumerable<RequestAnalyticNode> Children { get; }
        public NodeFlag flag;
        public string key;
        public Request r;
        public float time;
        public bool isSelected;

        public Rect rect;
        public bool drawFlag;

        public RequestAnalyticNode(Request r, string key, float time, NodeFlag flag) {
            this.time = time;
            this.r = r;
            this.key = key;
            this.flag = flag;
        }
        public abstract void AddChild(RequestAnalyticNode log);
    }

    public class StartNode : RequestAnalyticNode {
        RequestAnalyticNode nextStartNode;
        RequestAnalyticNode endNode;


        public StartNode(Request r, string key, float time, NodeFlag flag)
            : base(r, key, time, flag) {
        }

        /// <summary>
        /// Yields both slots even when empty, so consumers can receive null.
        /// </summary>
        public override IEnumerable<RequestAnalyticNode> Children {
            get {
                yield return nextStartNode;
                yield return endNode;
            }
        }
        /// <summary>
        /// Open goes to the next-start slot and Close to the end slot; any other flag is logged as
        /// an error and the node is dropped. A later node with the same flag replaces the earlier
        /// one.
        /// </summary>
        public override void AddChild(RequestAnalyticNode node) {
            switch (node.flag) {
                case NodeFlag.Open:
                    nextStartNode = node;
                    break;
                case NodeFlag.Close:
                    endNode = node;
                    break;
                default:
                    Debug.LogError("wtf?");
                    break;
            }
        }
    }
    public class EndNode : RequestAnalyticNode {
        public bool isSuccess;
        RequestAnalyticNode child;
        public EndNode(Request r, string key, float time, NodeFlag flag, bool isSuccess)
            : base(r, key, time, flag) {
            this.isSuccess = isSuccess;
        }

        public override IEnumerable<RequestAnalyticNode> Children {
            get {
                yield return child;
            }
        }
        /// <summary>
        /// Each call replaces the previous child.
        /// </summary>
        public override void AddChild(RequestAnalyticNode node) {
            child = node;
        }
    }
}
