/*
 * These are the kinds of AI analytic node; Process is zero and therefore the default.
 */
namespace Assets.Scripts.AI.AiAnalytic
{
    public enum NodeType
    {
        Process,
        Condition,
        Transparent
    }
}
