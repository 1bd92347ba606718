namespace ZenleRix.ExpressionCalculator
{
    /// <summary>
    /// The context a formula is evaluated in (a skill, an entity, a trigger condition), handed to
    /// every token the interpreter makes; tokens that read data cast it to the kind they expect.
    /// </summary>
    public interface IInterpretationData
    {
    }
}
