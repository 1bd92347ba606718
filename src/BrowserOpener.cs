/*
 * Button handlers that open the configured page in InAppBrowser with a fixed title shown instead
 * of the URL, and that clear the browser cache.
 */
using UnityEngine;

public class BrowserOpener : MonoBehaviour
{
	public string pageToOpen = "http://www.google.com";

	public void OnButtonClicked()
	{
		InAppBrowser.DisplayOptions options = new InAppBrowser.DisplayOptions();
		options.displayURLAsPageTitle = false;
		options.pageTitle = "InAppBrowser example";

		InAppBrowser.OpenURL(pageToOpen, options);
	}

	public void OnClearCacheClicked()
	{
		InAppBrowser.ClearCache();
	}
}
