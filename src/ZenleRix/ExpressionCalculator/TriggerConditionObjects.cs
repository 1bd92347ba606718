/*
 * Defines the logical and comparison operator tokens that the trigger-condition parser builds
 * trees from. Each class reports its TriggerConditionOperatorType for the tree node and a
 * Precedence that orders parsing. Each also has a Calculate method that maps its operands to 1 for
 * true and 0 for false.
 */
using UnityEngine;

namespace ZenleRix.ExpressionCalculator
{
    abstract class TriggerConditionOperator : ExpressionOperator
    {
        public TriggerConditionOperator(string value, IInterpretationData data) : base(value, data)
        {
        }

        /// <summary>
        /// ProcessPostfix copies this into TriggerCondition.operatorType, which
        /// IsTriggerConditionValid then tests.
        /// </summary>
        public abstract TriggerConditionOperatorType Type
        {
            get;
        }
    }


    class And : TriggerConditionOperator
    {
        public And(string value, IInterpretationData data) : base(value, data)
        {
        }

        public override TriggerConditionOperatorType Type
        {
            get
            { return TriggerConditionOperatorType.And; }
        }

        public override int Precedence
        {
            // Binds looser than the comparisons (6) but tighter than Or (4), so "a || b && c"
            // groups as a || (b && c).
            get { return 5; }
        }

        public override float Calculate(float left, float right)
        {
            // With 0/1 operands the product is 1 only when both are 1; Clamp01 keeps any other
            // inputs within 0 to 1.
            return Mathf.Clamp01(left * right);
        }
    }

    class Or : TriggerConditionOperator
    {
        public Or(string value, IInterpretationData data) : base(value, data)
        {
        }

        public override TriggerConditionOperatorType Type
        {
            get
            { return TriggerConditionOperatorType.Or; }
        }

        public override int Precedence
        {
            get { return 4; }
        }

        public override float Calculate(float left, float right)
        {
            // Example: 1 + 1 = 2 clamps to 1 and 0 + 0 stays 0, which gives a logical or for 0/1
            // operands.
            return Mathf.Clamp01(left + right);
        }
    }
    class GreaterThan : TriggerConditionOperator
    {
        public GreaterThan(string value, IInterpretationData data) : base(value, data)
        {
        }

        public override TriggerConditionOperatorType Type
        {
            get
            { return TriggerConditionOperatorType.GreaterThan; }
        }

        public override int Precedence
        {
            // All four comparisons share precedence 6, the highest here, so they group before And
            // and Or.
            get { return 6; }
        }

        public override float Calculate(float left, float right)
        {
            // Returns 1 or 0 so the result can feed And and Or.
            return left > right ? 1.0f : 0.0f;
        }
    }

    class GreaterThanOrEqual : TriggerConditionOperator
    {
        public GreaterThanOrEqual(string value, IInterpretationData data) : base(value, data)
        {
        }

        public override TriggerConditionOperatorType Type
        {
            get
            { return TriggerConditionOperatorType.GreaterThanOrEqual; }
        }

        public override int Precedence
        {
            get { return 6; }
        }

        public override float Calculate(float left, float right)
        {
            // Equality counts as true here: 5 >= 5 gives 1.
            return left >= right ? 1.0f : 0.0f;
        }
    }

    class LesserThan : TriggerConditionOperator
    {
        public LesserThan(string value, IInterpretationData data) : base(value, data)
        {
        }

        public override TriggerConditionOperatorType Type
        {
            get
            { return TriggerConditionOperatorType.LesserThan; }
        }

        public override int Precedence
        {
            get { return 6; }
        }

        public override float Calculate(float left, float right)
        {
            return left < right ? 1.0f : 0.0f;
        }
    }

    class LesserThanOrEqual : TriggerConditionOperator
    {
        public LesserThanOrEqual(string value, IInterpretationData data) : base(value, data)
        {
        }

        public override TriggerConditionOperatorType Type
        {
            get
            { return TriggerConditionOperatorType.LesserThanOrEqual; }
        }

        public override int Precedence
        {
            get { return 6; }
        }

        public override float Calculate(float left, float right)
        {
            // Equality counts as true here: 5 <= 5 gives 1.
            return left <= right ? 1.0f : 0.0f;
        }
    }
}
