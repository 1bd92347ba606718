/*
 * A left bracket is pushed on the parse stack and also emitted into postfix, where it acts as a
 * separator.
 */
namespace ZenleRix.ExpressionCalculator
{
    class LeftBracket : Separator
    {
        public Separator LastSeparator;

        public LeftBracket(string value, IInterpretationData data) : base(value, data)
        {
            LastSeparator = this;
        }

        public override int ToSkip
        {
            get
            {
                // The bracket starts as its own LastSeparator, so it skips nothing unless a
                // separator follows it inside the brackets.
                return LastSeparator == this ? 0 : base.ToSkip;
            }
        }
    }

    class RightBracket : ExpressionToken
    {
        public RightBracket(string value, IInterpretationData data) : base(value, data) { }
    }
}
