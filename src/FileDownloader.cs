using System.Collections;
using System.Collections.Generic;
using ZenleRix;
using UnityEngine;

/// <summary>
/// Class used to download files from the internet
/// </summary>
public class FileDownloader : PersistentSingleton<FileDownloader>
{
	/// <summary>
	/// Callback to be called when file is finally downloaded
	/// </summary>
	/// <param name="url">Url of the file</param>
	/// <param name="www">Object with file content when ready</param>
	public delegate void OnFileDownload(string url, WWW www);
    public delegate void OnImageDownload(string fileName, Texture2D image);
    private Dictionary<string, Texture2D> images = new Dictionary<string, Texture2D>();
	public static string GetUrlByFileCategory(WWWFileCategory fileCategory)
    {
        if(
            fileCategory == WWWFileCategory.GameConfig ||
            fileCategory == WWWFileCategory.QualityData ||
            fileCategory == WWWFileCategory.Bundles ||
            fileCategory == WWWFileCategory.Images ||
            fileCategory == WWWFileCategory.Localization
            )
        {
            // A stored dev URL overrides the server for asset categories and replays, whatever the
            // build stage.
            if (PlayerPrefsManager.HasKey("devTestAssetsUrl"))
            {
                return PlayerPrefsManager.GetString("devTestAssetsUrl");
            }
        }

        if(fileCategory == WWWFileCategory.Replay)
        {
            if (PlayerPrefsManager.HasKey("devTestAssetsUrl"))
            {
                return PlayerPrefsManager.GetString("devTestAssetsUrl");
            }
        }

        // Without an override, the build stage picks the dev or production URL mapping.
        if (VersionManager.VersionInfo.buildStage == Stage.DEV)
        {
            return URLMappings.GetDevUrlForFileCategory(fileCategory);
        }
        return URLMappings.GetProdUrlForFileCategory(fileCategory);
    }

    public static string GetURL(WWWFileCategory fileCategory) {
        return GetUrlByFileCategory(fileCategory);
    }

    public void DownloadFile(WWWFileCategory fileCategory, string fileDir, string fileName, OnFileDownload onFileDownload = null, int retryCount = 3, bool forceLatestVersion = true, bool loadFromCache = false) {
        string filePath = GetUrlByFileCategory(fileCategory);

        if (fileDir.IsNotNullOrEmpty()) {
            // The category URL is expected to end with a slash; the directory gets one appended
            // before the file name.
            filePath += fileDir + "/";
        }

        filePath += fileName;

        DownloadFile(filePath, onFileDownload, retryCount, forceLatestVersion, loadFromCache);
    }

    public void DownloadImage(string fileName, OnImageDownload onImageDownload, bool cacheInPrefs = false, bool ignoreLoadFromCache = false) {
        // Memory cache first, then stored bytes, then a network download.
        if (images.TryGetValue(fileName, out Texture2D tex)){
            onImageDownload.Invoke(fileName,tex);
        }else if (cacheInPrefs && !ignoreLoadFromCache && GalmetecPrefs.HasKey("image_"+fileName,true)) {
            byte[] bytes = GalmetecPrefs.GetBytes("image_" + fileName);
            tex = new Texture2D(2, 2);
            tex.LoadImage(bytes);
            // A decode that leaves the 2x2 placeholder counts as failed, so it retries, skipping
            // the stored copy to avoid endless recursion.
            if(tex == null || tex.width <= 2) {
                DownloadImage(fileName, onImageDownload, cacheInPrefs, true);
                return;
            }
            images[fileName] = tex;
            onImageDownload.Invoke(fileName, tex);
        }
        else {
            DownloadFile(WWWFileCategory.Images, string.Empty, fileName, (url, www) => OnImageDownloaded(fileName, www, onImageDownload, cacheInPrefs), 3, false, false);
        }
        
    }

	/// <summary>
	/// Public method used to download a new file from Internet
	/// </summary>
	/// <param name="fileUrl">Url of the file to reload.</param>
	/// <param name="onFileDownload">Callback to be called when file is finally downloaded</param>
	/// <param name="retryCount">Number of retries if there is an error</param>
	/// <param name="forceLatestVersion">Force latest version</param>
	/// <param name="loadFromCache">Try to load from cache</param>
	public void DownloadFile(string fileUrl, OnFileDownload onFileDownload = null, int retryCount = 3, bool forceLatestVersion = true, bool loadFromCache = false)
	{
       
        StartCoroutine(DownloadFileCoroutine(fileUrl, onFileDownload, retryCount, forceLatestVersion, loadFromCache));
		
	}

    #region Internal methods

    /// <summary>
    /// Internal coroutine used to download the file
    /// </summary>
    /// <param name="fileUrl">Url of the file to reload.</param>
    /// <param name="onFileDownload">Callback to be called when file is finally downloaded</param>
    /// <param name="retryCount">Number of retries if there is an error</param>
    /// <param name="forceLatestVersion">Force latest version</param>
    /// <param name="loadFromCache">Try to load from cache</param>
    /// <returns>IEnumerator</returns>
    private IEnumerator DownloadFileCoroutine(string fileUrl, OnFileDownload onFileDownload = null, int retryCount = 3,
		bool forceLatestVersion = true,
		bool loadFromCache = false)
	{
		// Use the local variable instead of the param variable
		string url = fileUrl;

		if (forceLatestVersion)
		{
			// Appends a time and random value so caches do not serve a stale copy.
			url += "?t=" + Time.time + Random.Range(0, 9999999);
		}
		Debug.Log(url);
		WWW www = null;

		// Makes retryCount + 1 attempts in total; 3 gives four tries.
		for (int tryIndex = retryCount; tryIndex > -1; --tryIndex)
		{
			if (loadFromCache)
			{
				www = WWWProfiler.LoadFromCacheOrDownloadWWW(url, 0);
			}
			else
			{
				www = WWWProfiler.CreateWWW(url);
			}
			
				yield return www;
			

			if (string.IsNullOrEmpty(www.error))
			{
				break;
			}

			// If not we have to try again
			// Sleep for 0.5 secs if not last try
			if (tryIndex != 0)
			{
				// No wait after the final failed attempt.
				yield return new WaitForSeconds(0.5f);
			}
		}

		if (www.error != null)
		{
			Debug.LogError("Error for download file " + fileUrl + "\n" + www.error);
            if (BackendServices.instance.IsDisconnected)
            {
                BackendServices.ShowNetworkErrorPopup("Download file fail with db disconnected");
            }
        }

		if (onFileDownload != null)
		{
			onFileDownload(fileUrl, www);
		}
	}

    private void OnImageDownloaded(string fileName, WWW www, OnImageDownload onImageDownload, bool cacheInPrefs) {
        // On error the image callback is never invoked.
        if(www.error == null) {
            try {
                images[fileName] = www.texture;
                // Written only once per file name; a stored copy is not overwritten by a newer
                // download.
                if (cacheInPrefs && !GalmetecPrefs.HasKey("image_" + fileName)) {
                    GalmetecPrefs.SetBytes("image_" + fileName, www.texture.EncodeToPNG(),ContainerType.File);
                    GalmetecPrefs.Save();
                }
            }catch(System.Exception e) {
                Debug.LogError(e);
            }
            onImageDownload.Invoke(fileName, www.texture);
        }
    }
	#endregion
}
