/*
 * Binary operators that each combine two floats. GetPostFix orders them by Precedence and
 * Associativity. Addition and Subtraction keep the defaults of 1 and Left. Multiplication and
 * Division use 2, and Power uses 3 and Right, so chained powers group from the right.
 */
using UnityEngine;

namespace ZenleRix.ExpressionCalculator
{
    abstract class ExpressionOperator : ExpressionToken
    {
        public ExpressionOperator(string value, IInterpretationData data) : base(value, data)
        {
        }

        public abstract float Calculate(float left, float right);

        /// <summary>
        /// A larger number binds tighter, and tied operators are ordered by Associativity.
        /// </summary>
        public virtual int Precedence { get { return 1; } }
        public virtual Associativity Associativity { get { return Associativity.Left; } }
    }

    class Addition : ExpressionOperator
    {
        public Addition(string value, IInterpretationData data) : base(value, data) { }

        public override float Calculate(float left, float right)
        {
            return left + right;
        }
    }

    class Subtraction : ExpressionOperator
    {
        public Subtraction(string value, IInterpretationData data) : base(value, data) { }

        public override float Calculate(float left, float right)
        {
            return left - right;
        }
    }

    class Multiplication : ExpressionOperator
    {
        public Multiplication(string value, IInterpretationData data) : base(value, data) { }

        public override int Precedence { get { return 2; } }

        public override float Calculate(float left, float right)
        {
            return left * right;
        }
    }

    class Division : ExpressionOperator
    {
        public Division(string value, IInterpretationData data) : base(value, data) { }

        public override int Precedence { get { return 2; } }

        public override float Calculate(float left, float right)
        {
            // Float division does not throw: 1/0 gives Infinity and 0/0 gives NaN.
            return left / right;
        }
    }

    class Power : ExpressionOperator
    {
        public Power(string value, IInterpretationData data) : base(value, data) { }

        public override int Precedence { get { return 3; } }

        public override Associativity Associativity { get { return Associativity.Right; } }

        public override float Calculate(float left, float right)
        {
            // Mathf.Pow returns NaN for a negative base with a fractional exponent.
            return Mathf.Pow(left, right);
        }
    }
}
