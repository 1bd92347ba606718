namespace Scripts.Logs {

    /// <summary>
    /// What DebugLog forwards to: a sink for plain, warning and error messages, each with an
    /// optional context object.
    /// </summary>
    public interface ILogger
    {
        void Log(string message, object context = null);

        void LogWarning(string message, object context = null);

        void LogError(string message, object context = null);
    }

}
