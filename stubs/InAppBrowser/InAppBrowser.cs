// Stand-in for the InAppBrowser plugin for Unity (global InAppBrowser and InAppBrowserBridge) as BrowserOpener,
// GUIBuildSettingsMenu and JSExecute call it: opening a URL or a bundled local page with display options, running
// JavaScript in the open page, clearing the cache, and the bridge's JavaScript callback event. Nothing is drawn and
// nothing is loaded: the stand-in keeps what page is open and the scripts run in it.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public static class InAppBrowser
{
	public class DisplayOptions
	{
		public string pageTitle;

		public string backButtonText;

		public bool displayURLAsPageTitle = true;
	}

	/// <summary>The URL or local file of the page open now, null when the browser is closed.</summary>
	public static string CurrentURL { get; private set; }

	public static DisplayOptions CurrentOptions { get; private set; }

	/// <summary>Scripts run in the open page, oldest first.</summary>
	public static readonly List<string> ExecutedJS = new List<string>();

	public static bool IsOpen
	{
		get { return CurrentURL != null; }
	}

	public static void OpenURL(string url, DisplayOptions displayOptions)
	{
		CurrentURL = url;
		CurrentOptions = displayOptions;
		ExecutedJS.Clear();
	}

	public static void OpenLocalFile(string filePath, DisplayOptions displayOptions)
	{
		CurrentURL = filePath;
		CurrentOptions = displayOptions;
		ExecutedJS.Clear();
	}

	/// <summary>Runs the script in the open page; with no page open there is nothing to run it in.</summary>
	public static void ExecuteJS(string jsCode)
	{
		if (IsOpen)
		{
			ExecutedJS.Add(jsCode);
		}
	}

	/// <summary>The stand-in loads no page, so it holds no cache to clear.</summary>
	public static void ClearCache()
	{
	}

	/// <summary>Stand-in control for tests: the browser is closed.</summary>
	public static void StandInClose()
	{
		CurrentURL = null;
		CurrentOptions = null;
		ExecutedJS.Clear();
	}
}

public class InAppBrowserBridge : MonoBehaviour
{
	[System.Serializable]
	public class BrowserJSCallbackEvent : UnityEvent<string>
	{
	}

	/// <summary>Raised with each message the page's JavaScript sends to the game.</summary>
	public BrowserJSCallbackEvent onJSCallback = new BrowserJSCallbackEvent();
}
