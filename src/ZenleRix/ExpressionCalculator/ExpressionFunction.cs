/*
 * Function tokens; ProcessPostfix passes each one the single operand it pops.
 */
namespace ZenleRix.ExpressionCalculator
{
    abstract class ExpressionFunction : ExpressionToken
    {
        public ExpressionFunction(string value, IInterpretationData data) : base(value, data) { }
        public abstract float Calculate(params float[] args);
    }
}
