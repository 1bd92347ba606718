/*
 * A decision node with a yes slot, a no slot and an auto slot, each holding one child. AddChild
 * places a child by flag, and CheckChildFlag reports which slot a child occupies.
 */
using System.Collections.Generic;

namespace Assets.Scripts.AI.AiAnalytic {
    class ConditionNode : AbsNode {
        AbsNode childYes;
        AbsNode childNo;
        AbsNode childdAuto;
        public ConditionNode(string s) : base(s) { }

        /// <summary>
        /// Yields all three slots, so empty ones come out as null; RecursiveLog skips them.
        /// </summary>
        public override IEnumerable<AbsNode> Children {
            get {
                yield return childYes;
                yield return childNo;
                yield return childdAuto;
            }
        }

        public override NodeFlag CheckChildFlag(AbsNode child) {
            if (childYes == child) return NodeFlag.Yes;
            if (childNo == child) return NodeFlag.No;
            if (childdAuto == child) return NodeFlag.Auto;
            return NodeFlag.NoFlag;
        }

        public override void AddChild(AbsNode child, NodeFlag childFlag) {
            switch (childFlag) {
                case NodeFlag.Yes:
                    this.childYes = child;
                    break;
                case NodeFlag.No:
                    this.childNo = child;
                    break;
                // Auto fills whichever of yes or no is empty when the other holds a different
                // node; for example yes=A, no=null and Auto B gives no=B. When neither or both are
                // set, it replaces the auto slot. A child already in yes or no is ignored.
                case NodeFlag.Auto:
                    if (childYes == child || childNo == child)
                        break;
                    if (childYes != null && childYes != child && childNo == null) {
                        childNo = child;
                        childdAuto = null;
                    }
                    else if (childNo != null && childNo != child && childYes == null) {
                        childYes = child;
                        childdAuto = null;
                    }
                    else {
                        childdAuto = child;
                        break;
                    }
                    break;
                default:
                    //no flag, do not add it
                    break;
            }
        }
    }
}
