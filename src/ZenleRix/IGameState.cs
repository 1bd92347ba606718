namespace ZenleRix
{
    /// <summary>
    /// A global state the GameStateManager switches between: Enter when it becomes current, Exit
    /// when another state takes over.
    /// </summary>
    public interface IGameState
    {
        bool IsActive { get; }

        void Enter();

        void Exit();
    }
}
