/*
 * These are the flag values an AI analytic node can carry; NoFlag is zero and therefore the
 * default.
 */
namespace Assets.Scripts.AI.AiAnalytic
{
    public enum NodeFlag
    {
        NoFlag,
        Yes,
        No,
        Auto
    }
}
