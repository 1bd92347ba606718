/*
 * Base of every token; it keeps the matched text and the interpretation data supplied at
 * construction.
 */
namespace ZenleRix.ExpressionCalculator
{
    public abstract class ExpressionToken
    {
        protected readonly string entry;
        protected readonly IInterpretationData data;

        public ExpressionToken(string entry, IInterpretationData data)
        {
            this.entry = entry;
            this.data = data;
        }
    }
}
