namespace ZenleRix
{
    /// <summary>
    /// An item a pool hands out again: Reset makes it ready for its next use.
    /// </summary>
    public interface IResetable
    {
        void Reset();
    }
}
