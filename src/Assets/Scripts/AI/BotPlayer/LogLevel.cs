/*
 * Bot log levels use power-of-two values, so each level takes its own bit.
 */
namespace Assets.Scripts.AI.BotPlayer
{
    public enum LogLevel
    {
        Error = 1,
        Warning = 2,
        Info = 4,
        Dev = 8
    }
}
