/*
 * Decides which of two equal-precedence operators GetPostFix emits first.
 */
namespace ZenleRix.ExpressionCalculator
{
    public enum Associativity
    {
        Left,
        Right
    }
}
