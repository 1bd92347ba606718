/*
 * Listens for messages from the in-app browser's JavaScript and, on an exact "ping", logs it and
 * runs the configured script in the browser.
 */
using UnityEngine;

public class JSExecute : MonoBehaviour
{
	public string javaScriptCode = "alert('pong!')";

	private void Start()
	{
		// Expects an InAppBrowserBridge to exist in the scene when Start runs, since the result is
		// used directly.
		InAppBrowserBridge bridge = FindObjectOfType<InAppBrowserBridge>();
		bridge.onJSCallback.AddListener(OnMessageFromJS);
	}

	private void OnMessageFromJS(string jsMessage)
	{
		// Case-sensitive exact match; any other message is ignored.
		if (jsMessage.Equals("ping"))
		{
			Debug.Log("Ping message received!");
			InAppBrowser.ExecuteJS(javaScriptCode);
		}
	}	
}
