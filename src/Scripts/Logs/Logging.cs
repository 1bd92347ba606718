/*
 * Routes static log calls to a single registered ILogger. Constructing a UnityLogger registers it,
 * and it forwards messages to Unity's Debug class. UnityLoggerBehaviour performs that construction
 * in Awake and then removes itself.
 */
using UnityEngine;

namespace Scripts.Logs {

    public class DebugLog {

        /// <summary>
        /// The static methods call this without a null check, so a logger must be registered before
        /// the first log call.
        /// </summary>
        private static ILogger logger;
        public DebugLog()
        {
        }

        public static void RegisterLogger(ILogger ilogger)
        {
            // A later registration replaces the earlier one.
            logger = ilogger;
        } 

        public static void Log(string text)
        {
            logger.Log(text);
        }

        public static void Warning(string text)
        {
            logger.LogWarning(text);
        }

        public static void Error(string text)
        {
            logger.LogError(text);
        }

        public static void Error(System.Exception e)
        {
            logger.LogError(e.ToString());
        }
    }

}

namespace Scripts.Logs {

    public class UnityLogger : ILogger
    {
        public UnityLogger()
        {
            Scripts.Logs.DebugLog.RegisterLogger(this);
        }

        public void Log(string message, object context = null)
        {
            // The context reaches Unity only when it is a UnityEngine.Object; any other value
            // becomes null through the as cast.
            Debug.Log(message, context as Object);
        }

        public void LogWarning(string message, object context = null)
        {
            Debug.LogWarning(message, context as Object);
        }

        public void LogError(string message, object context = null)
        {
            Debug.LogError(message, context as Object);
        }
    }

    public class UnityLoggerBehaviour : MonoBehaviour
    {
        UnityLogger logger;

        void Awake()
        {
            logger = new UnityLogger();
            // Only this component is destroyed. The logger stays reachable through DebugLog's
            // static field.
            Destroy(this);
        }
    }

}
