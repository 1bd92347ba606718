/*
 * Operand tokens that expose a float through Value. Number either parses its text or wraps a
 * result computed during evaluation. Pi returns Math.PI narrowed to float.
 */
using System;

namespace ZenleRix.ExpressionCalculator
{
    abstract class ExpressionValue : ExpressionToken
    {
        public ExpressionValue(string value, IInterpretationData data) : base(value, data) { }
        public abstract float Value { get; }
    }

    class Number : ExpressionValue
    {
        float parsedValue;

        /// <summary>
        /// Used by ProcessPostfix to push intermediate results; such tokens carry no interpretation
        /// data.
        /// </summary>
        public Number(float value) : base(value.ToString(), null)
        {
            parsedValue = value;
        }

        public Number(string value, IInterpretationData data) : base(value, data)
        {
            // float.Parse uses the current culture and throws FormatException on text it cannot
            // read.
            parsedValue = float.Parse(value);
        }

        public override float Value { get { return parsedValue; } }
    }

    class Pi : ExpressionValue
    {
        public Pi(string value, IInterpretationData data) : base(value, data) { }

        public override float Value
        {
            get
            {
                return (float)Math.PI;
            }
        }
    }
}
