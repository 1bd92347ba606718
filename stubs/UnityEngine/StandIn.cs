// The Unity stand-in's own controls (no Unity counterpart): folders the stand-in reads and writes, the simulated frame
// time, the frame loop (Frame) and Reset for tests. Used by the host and tests.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static partial class StandIn
	{
		static string Default(string sub) { return Path.Combine(AppContext.BaseDirectory, "data", sub); }

		// PlayerPrefs file, SystemInfo id, Application.persistentDataPath / temporaryCachePath / dataPath.
		public static string DataFolder = Path.Combine(AppContext.BaseDirectory, "persistent");
		// WWW / UnityWebRequest serve a URL from WebFolder/<host>/<path>.
		public static string WebFolder = Default("web");
		// Resources.Load reads files from here.
		public static string ResourcesFolder = Default("resources");
		// AssetBundle loads read files from here.
		public static string BundlesFolder = Default("bundles");

		// Simulated seconds per frame.
		public static float FrameTime = 1f / 30f;

		// Application.version.
		public static string Version = "1.0";
		// Application.platform (a desktop player: not iOS/Android).
		public static RuntimePlatform Platform = Path.DirectorySeparatorChar == '\\' ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;
		// Debug.isDebugBuild.
		public static bool IsDebugBuild = false;
		// When true, plain Debug.Log lines are not printed (warnings and errors still are); LogMessage still fires.
		public static bool Quiet = false;

		// Set by Application.Quit.
		public static bool QuitRequested;

		// The host's finger: while MouseButton is true, Input reads mouse button 0 as held down at MousePosition.
		public static bool MouseButton;
		public static Vector3 MousePosition;

		// Build settings: scene names by build index. The first is the scene the program starts in.
		public static List<string> SceneNames = new List<string>();
		// Creates a scene's objects when it loads (a scene has no content of its own).
		public static Dictionary<string, Action> SceneLoaders = new Dictionary<string, Action>();

		// Every Debug log line: message, stack trace, type.
		public static event Action<string, string, LogType> LogMessage;

		internal static void RaiseLog(string message, LogType type)
		{
			Action<string, string, LogType> handler = LogMessage;
			bool app = Application.HasLogListeners;
			if (handler == null && !app) return;
			// Stack traces for errors, assertions and exceptions only (logs and warnings carry none).
			string stack = type == LogType.Log || type == LogType.Warning ? string.Empty : Debug.StackTraceText(3);
			if (handler != null) handler(message, stack, type);
			if (app) Application.RaiseLog(message, stack, type);
		}

		// Runs one frame in Unity's order.
		public static void Frame()
		{
			Runtime.RunFrame();
		}

		// The player goes to the background (true) or comes back (false): OnApplicationPause to every active script.
		public static void ApplicationPause(bool paused)
		{
			Runtime.SendApplicationPause(paused);
		}

		// The player loses (false) or gains (true) focus: OnApplicationFocus to every active script.
		public static void ApplicationFocus(bool focus)
		{
			Runtime.SendApplicationFocus(focus);
		}

		// Destroys every object and clears the stand-in's state (time, scenes, caches, quit flag).
		public static void Reset()
		{
			Runtime.ResetAll();
			QuitRequested = false;
			MouseButton = false;
			MousePosition = Vector3.zero;
		}
	}
}
