/*
 * Downloads one CSV localization file per listed type for the current language, retrying each
 * until it succeeds. Only once every file has arrived does it reset LocalizationService and load
 * them all. IsLocDownloaded is false for the whole refresh, and WaitReason shows the current URL
 * or the last error for display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation;
using ZenleRix;
using UnityEngine;

public class LocalizationManager : PersistentSingleton<LocalizationManager>
{
    public static LocalizationType[] localizationTypes = new LocalizationType[] {
        LocalizationType.Cards,
        LocalizationType.GUI,
        LocalizationType.Tutorial,
        LocalizationType.FloatingText,
        LocalizationType.Notifications };
    public bool IsLocDownloaded { get; private set; }

	public string WaitReason { get; private set; }

	public void RefreshLocalization()
    {
        StartCoroutine(RefreshLocalizationCoroutine());
    }

    private IEnumerator RefreshLocalizationCoroutine()
    {
        GameFlowAnalyser.RegisterFlowPoint("RefreshLocalizationCoroutine");
		this.IsLocDownloaded = false;
        Dictionary<string, string> contents = new Dictionary<string, string>();
        yield return null; // We dont want to block the main thread entirely while creating these strings
        var lang = Foundation.LocalizationService.Instance.Language.Name;
        foreach (var locType in localizationTypes)
        {
            var file = System.Enum.GetName(typeof(LocalizationType), locType);
			var downloadRetryCount = 3;
			while (true)
			{
				// The query string appends the current time and a random number so that every
				// request has a distinct URL.
				var url = FileDownloader.GetUrlByFileCategory(WWWFileCategory.Localization) + lang + "/" + file + ".csv?t=" + Time.time + UnityEngine.Random.Range(0, 9999999);
				this.WaitReason = "Download from url: " + url;
				var start = Time.realtimeSinceStartup;
				var www = WWWProfiler.CreateWWW(url, null, null);
                yield return www;
				if (StringExtensions.IsNotNullOrEmpty(www.error))
				{
					this.WaitReason = www.error;
					Debug.LogError("Error at getting localization file " + lang + "/" + file + ": " + www.error);
					// After three failures the network popup appears, and it appears again on
					// every later failure because the counter keeps decreasing. The loop never
					// gives up.
					if(--downloadRetryCount <= 0)
					{
						BackendServices.ShowNetworkErrorPopup("Download localization fail");
					}
					yield return new WaitForSeconds(1);
					continue;
				}
				var content = www.text;
                contents.Add(file, content);
				this.WaitReason = string.Empty;
				break;
			}
        }
        // Old strings stay in effect until all files have downloaded, and then they are replaced
        // together.
        LocalizationService.Instance.ResetFiles();
        foreach (var kvp in contents)
            LocalizationService.Instance.ReadCSVFromWeb(kvp.Key, kvp.Value);
        this.IsLocDownloaded = true;
        GameFlowAnalyser.RegisterEndFlowPoint("RefreshLocalizationCoroutine");
    }

    protected override void Awake()
    {
        base.Awake();
        // Only the object holding the singleton slot starts a refresh, so a duplicate manager does
        // not download again.
        if (PersistentSingleton<LocalizationManager>.instance == this)
            RefreshLocalization();
    }

}
