// Stand-in for UnityEngine.Application and its enums (RuntimePlatform, SystemLanguage, NetworkReachability,
// ApplicationInstallMode): a desktop player (never iOS/Android), paths from StandIn.DataFolder, version from
// StandIn.Version; Quit sets StandIn.QuitRequested; OpenURL only logs; logMessageReceived gets every Debug log.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17,
		WSAPlayerX86 = 18,
		WSAPlayerX64 = 19,
		WSAPlayerARM = 20,
		PS4 = 25,
		XboxOne = 27,
		tvOS = 31,
		Switch = 32,
	}

	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
		Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
		Greek = 16, Hebrew = 17, Hugarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
		Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
		Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
		Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41,
		Unknown = 42, Hungarian = 18,
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2,
	}

	public enum ApplicationInstallMode
	{
		Unknown = 0,
		Store = 1,
		DeveloperBuild = 2,
		Adhoc = 3,
		Enterprise = 4,
		Editor = 5,
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4,
	}

	public class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback s_LogMessageReceived;

		public static event LogCallback logMessageReceived
		{
			add { s_LogMessageReceived += value; }
			remove { s_LogMessageReceived -= value; }
		}

		/// <summary>
		/// Assigning a handler here replaces every handler already added through
		/// logMessageReceived. Unity's RegisterLogCallback swaps out only the handler it registered
		/// before.
		/// </summary>
		[Obsolete("Application.RegisterLogCallback is deprecated. Use Application.logMessageReceived instead.")]
		public static void RegisterLogCallback(LogCallback handler) { s_LogMessageReceived = handler; }

		internal static bool HasLogListeners { get { return s_LogMessageReceived != null; } }

		internal static void RaiseLog(string message, string stackTrace, LogType type)
		{
			LogCallback handler = s_LogMessageReceived;
			if (handler != null) handler(message, stackTrace, type);
		}

		public static RuntimePlatform platform { get { return StandIn.Platform; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool isConsolePlatform { get { return false; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// isFocused is always true in this stub, whatever the window state. Unity reports whether
		/// the player actually has focus.
		/// </summary>
		public static bool isFocused { get { return true; } }
		public static string version { get { return StandIn.Version; } }
		/// <summary>
		/// This is a fixed string, not the version of the engine that is running, which Unity
		/// returns.
		/// </summary>
		public static string unityVersion { get { return "2017.4.0f1"; } }
		/// <summary>
		/// identifier, productName and companyName are fixed strings in this stub. Unity returns
		/// the values set in the project's player settings.
		/// </summary>
		public static string identifier { get { return "com.standin.game"; } }
		public static string bundleIdentifier { get { return identifier; } }
		public static string productName { get { return "Game"; } }
		public static string companyName { get { return "StandIn"; } }
		public static ApplicationInstallMode installMode { get { return ApplicationInstallMode.Unknown; } }
		/// <summary>
		/// This is always English here. Unity reports the operating system's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		/// <summary>
		/// This is always the local-network value, even with no connection. Unity reports the
		/// device's real reachability.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

		public static string persistentDataPath { get { return Folder(StandIn.DataFolder); } }
		public static string temporaryCachePath { get { return Folder(Path.Combine(StandIn.DataFolder, "cache")); } }
		public static string dataPath { get { return Folder(Path.Combine(StandIn.DataFolder, "Data")); } }
		public static string streamingAssetsPath { get { return Path.Combine(StandIn.DataFolder, "Data", "StreamingAssets"); } }

		static string Folder(string path)
		{
			Directory.CreateDirectory(path);
			return path.Replace('\\', '/');
		}

		public static string loadedLevelName { get { return SceneManager.GetActiveScene().name; } }
		public static int loadedLevel { get { return SceneManager.GetActiveScene().buildIndex; } }
		public static int levelCount { get { return SceneManager.sceneCountInBuildSettings; } }

		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(string name) { SceneManager.LoadScene(name, LoadSceneMode.Single); }
		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(int index) { SceneManager.LoadScene(index, LoadSceneMode.Single); }
		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevelAdditive(string name) { SceneManager.LoadScene(name, LoadSceneMode.Additive); }

		public static void Quit()
		{
			if (StandIn.QuitRequested) return;
			StandIn.QuitRequested = true;
			StandIn.Runtime.SendApplicationQuit();
		}

		/// <summary>
		/// The exit code is ignored in this stub. Unity ends the player process with it.
		/// </summary>
		public static void Quit(int exitCode) { Quit(); }

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}
	}
}
