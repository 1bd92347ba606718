/*
 * Records a run of typed nodes into a pool. GraphFragment.Start pops a node marked START, and each
 * Do, Transp and If call pops one more node and fills it with a type, text and flag. End hands
 * every node back through ResetAll and clears IsStarted. Nodes are reused between runs, so the
 * pool, not the caller, owns them.
 */
using System.Collections.Generic;
using ZenleRix;

namespace Assets.Scripts.AI.AiAnalytic
{
    public class RawNode : IResetable
    {
        public bool isUsed;
        
        
        public NodeType type;
        public NodeFlag flag;
        public string content;

        public RawNode()
        {
            Reset();
        }
        public void Use(NodeType type, string content = null, NodeFlag flag = NodeFlag.NoFlag)
        {
            isUsed = true;
            this.content = content;
            this.flag = flag;
            this.type = type;
        }
        public void Reset()
        {
            // Only the in-use mark is cleared; type, flag and content keep their old values until
            // the next Use overwrites them.
            isUsed = false;
        }
    }
    public class GraphFragment
    {
        public LinkedListPool<RawNode> nodePool;
        public bool IsStarted { get; private set; }

        public GraphFragment()
        {
            nodePool = new LinkedListPool<RawNode>();
        }
        
        
        public void Start()
        {
            var startNode = nodePool.Pop();
            startNode.Use(NodeType.Process, "START", NodeFlag.NoFlag);
            IsStarted = true;
        }
        public void Do(string content, NodeFlag flag = NodeFlag.NoFlag)
        {
            var node = nodePool.Pop();
            node.Use(NodeType.Process, content, flag);
        }
        public void Transp(NodeFlag flag)
        {
            // An unflagged transparent node is logged as an error but is still recorded.
            if (flag == NodeFlag.NoFlag)
                UnityEngine.Debug.LogError("Transparent node must have a valid flag");
            var node = nodePool.Pop();
            node.Use(NodeType.Transparent, flag: flag);
        }
        public void If(string content, NodeFlag flag = NodeFlag.NoFlag)
        {
            var node = nodePool.Pop();
            node.Use(NodeType.Condition, content, flag);
        }

        internal void End()
        {
            nodePool.ResetAll();
            IsStarted = false;
        }
    }
    class ProcessNode : AbsNode
    {
        private AbsNode child;
        public ProcessNode(string s) : base(s)
        {
        }

        public override IEnumerable<AbsNode> Children
        {
            // Yields exactly one item, which is null until AddChild has been called.
            get { yield return child; }
        }
        public override void AddChild(AbsNode child, NodeFlag childFlag)
        {
            // Each call replaces the previous child, and the flag is not kept.
            this.child = child;
        }
    }
}
