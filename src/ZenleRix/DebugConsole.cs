/*
 * Provides a static console facade and a frame-rate sampler. The Log overloads hand back the
 * message they receive, and LogFormat returns the string built by string.Format, so format errors
 * reach the caller. IsOpen and toggleKey are static, so every user of the class shares them.
 * FPSCounter is a standalone enumerator that keeps a running average of the frame rate when it is
 * advanced once per frame.
 */
namespace ZenleRix
{
    using System.Collections.Generic;
    using System.Collections;

    using UnityEngine;
    using UnityEngine.UI;

    public class DebugConsole : MonoBehaviour
    {
        public static bool IsOpen = false;

        public static KeyCode toggleKey;

        /// <summary>
        /// Command callbacks get the command's arguments as strings and return an object result.
        /// </summary>
        public delegate object DebugCommand(params string[] args);

        public static object Log(object message)
        {
            return message;
        }

        public static object LogFormat(string format, params object[] args)
        {
            return string.Format(format, args);
        }

        public static object LogWarning(object message)
        {
            return message;
        }

        public static object LogError(object message)
        {
            return message;
        }

        public static object Log(object message, object messageType)
        {
            return message;
        }

        public static object Log(object message, Color displayColor)
        {
            return message;
        }

        public static object Log(object message, object messageType, Color displayColor)
        {
            return message;
        }

        public static void Clear()
        {
        }

        #region Debug command methods

        public static void RegisterCommand(string commandString, DebugCommand commandCallback, string description = null)
        {
        }

        public static void UnRegisterCommand(string commandString)
        {
        }
        #endregion

        #region WatchVar methods

        public static void RegisterWatchVar(object watchVar)
        {
        }

        public static void UnRegisterWatchVar(string name)
        {
        }
        #endregion
    }

    public class FPSCounter
    {
        public float updateInterval = 0.5f;
        public float current;
        int frames = 1;
        float accum = 0.0f;
        float timeleft;
        float delta;

        public FPSCounter()
        {
            timeleft = updateInterval;
        }

        /// <summary>
        /// Holds the last finished interval's average, which stays 0 until the first interval ends.
        /// </summary>
        public float FPS
        {
            get
            {
                return current;
            }
        }

        /// <summary>
        /// The first advance only yields, and each later advance samples one frame. Once
        /// updateInterval seconds of scaled time have passed, the average is published. With
        /// timeScale 1 and steady 0.02 s frames, a 0.5 s interval collects 25 samples of 50, so
        /// current becomes 50.
        /// </summary>
        public IEnumerator Update()
        {
            yield return null;

            while (true)
            {
                delta = Time.deltaTime;
                timeleft -= delta;
                // Time.deltaTime is scaled, so dividing timeScale by it gives the real-time rate:
                // at timeScale 0.5 and deltaTime 0.01 this adds 50.
                accum += Time.timeScale / delta;
                ++frames;

                if (timeleft <= 0.0f)
                {
                    if (frames > 0)
                    {
                        current = accum / frames;
                    }

                    timeleft = updateInterval;
                    accum = 0.0f;
                    frames = 0;
                }

                yield return null;
            }
        }
    }
}
