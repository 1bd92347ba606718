/*
 * Wraps a WWW bundle download: progress and completion come from the WWW, which counts as done and
 * at full progress once Dispose has dropped it. FinishDownload turns a WWW error into Error.
 * LoadBundle does nothing once Error is set; otherwise it wraps the downloaded bundle, or sets
 * Error when the data is not a bundle.
 */
using UnityEngine;

namespace AssetBundles
{
    /// <summary>
    /// Downloads a bundle through the download cache (the same version comes from the cache the
    /// next time) and, unless only the download is asked for, loads it.
    /// </summary>
    public class AssetBundleDownloadFromWebOperation : AssetBundleDownloadOperation
    {
        private WWW www;
        private readonly string url;

        public AssetBundleDownloadFromWebOperation(string assetBundleName, WWW www, bool onlyDownload)
            : base(assetBundleName, onlyDownload)
        {
            this.www = www;
            // Kept apart because Dispose sets www to null, so GetSourceURL can still answer
            // afterwards.
            this.url = www.url;
        }

        protected override bool downloadIsDone
        {
            get { return www == null || www.isDone; }
        }

        public override string GetSourceURL()
        {
            return url;
        }

        public override float GetProgress()
        {
            return www != null ? www.progress : 1f;
        }

        protected override void FinishDownload()
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                Error = string.Format("Failed downloading bundle {0} from {1}: {2}", assetBundleName, url, www.error);
            }
        }

        protected override void LoadBundle()
        {
            if (Error != null)
            {
                return;
            }

            AssetBundle bundle = www.assetBundle;
            if (bundle == null)
            {
                Error = string.Format("{0} is not a valid asset bundle.", assetBundleName);
                return;
            }

            assetBundle = new LoadedAssetBundle(bundle);
        }

        protected override void Dispose()
        {
            if (www != null)
            {
                www.Dispose();
                www = null;
            }
        }
    }
}
