using UnityEngine;
using System.Collections;

namespace AssetBundles
{
	// Abstract class for keeping track of the loading of assetBundles.
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
        public string Error {get; protected set;}
        public float LastDownloadProgress {get; protected set;}
        /// <summary>
        /// Real time of the last progress change; stays at construction time while progress does
        /// not move.
        /// </summary>
        public float LastUpdateTime {get; protected set;}

		public abstract bool Update();

		public abstract bool IsDone();

        public object Current {
			get {
				return null;
			}
		}

		/// <summary>
		/// Lets a coroutine yield this; Current is null, so each step waits a frame until IsDone.
		/// </summary>
		public bool MoveNext ()
		{
			return !IsDone ();
		}
		
		public void Reset ()
		{
		}
	}

	// Operation class for downloading AssetBundles.
	public abstract class AssetBundleDownloadOperation : AssetBundleLoadOperation
	{
        public int retryCounter = 0;
        private bool onlyDownload;
		protected bool done;

        public AssetBundleDownloadOperation(string assetBundleName, bool onlyDownload)
		{
            this.assetBundleName = assetBundleName;
            this.onlyDownload = onlyDownload;
            this.LastUpdateTime = Time.realtimeSinceStartup;
        }

        public string assetBundleName {get; private set;}
        public LoadedAssetBundle assetBundle {get; protected set;}

        /// <summary>
        /// If true, Update only downloads the bundle and does not load it; LoadBundle has to be called to load it
        /// </summary>
        public bool OnlyDownload => this.onlyDownload;

        protected abstract bool downloadIsDone { get; }
		public abstract string GetSourceURL();

        public override bool Update()
        {
            float progress = GetProgress();
            if(progress != LastDownloadProgress)
            {
                this.LastUpdateTime = Time.realtimeSinceStartup;
            }
            LastDownloadProgress = progress;

            // done keeps this block to one run: finish, load unless OnlyDownload, Dispose, and
            // only then mark done.
            if (!this.done && this.downloadIsDone)
            {
                FinishDownload();
                if (!onlyDownload)
                {
                    LoadBundle();
                }
                Dispose();
                this.done = true;
            }

            return !this.done;
        }

		protected abstract void FinishDownload();
        protected abstract void LoadBundle();
        protected abstract void Dispose();

        public override bool IsDone()
		{
			return this.done;
		}

        /// <summary>
        /// Without an override progress stays 0, so LastUpdateTime never moves past construction.
        /// </summary>
        public virtual float GetProgress()
        {
            return 0;
        }
	}

    // Operation class for loading assets. This is the baseclass for all loading operations.
    // You can yield it from other AssetBundleLoadAssetOperation* in order to wait for completion.
    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
        public abstract UnityEngine.Object GetAsset(System.Type type);
    }

    // Returns a simulated asset directly, ignoring assetbundles.
    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
    {
        UnityEngine.Object m_SimulatedObject;

        public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
        {
            m_SimulatedObject = simulatedObject;
        }

        public override T GetAsset<T>()
        {
            // Null when the simulated object is not a T.
            return m_SimulatedObject as T;
        }

        public override UnityEngine.Object GetAsset(System.Type type)
        {
            // The explicit cast throws InvalidCastException if the object is not a Texture2D.
            if(type == typeof(Texture))            
                return (Texture2D)m_SimulatedObject;
            else
                return m_SimulatedObject;
        }

        // Simulated ones, we can simply skip
        public override bool Update()
        {
            // Done from creation, so MoveNext returns false and yielding it does not wait.
            return false;
        }

        public override bool IsDone()
        {
            return true;
        }
    }

    // Operation class for loading an AssetBundle manifest. Normally you should not use them directly.
    // While they loading, they can simply be yielded from other AssetBundleLoad* operations.
    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
    { 
        public AssetBundleLoadManifestOperation(string bundleName, string assetName, System.Type type)
            : base(bundleName, assetName, type)
        {
        }

        public override bool Update()
        {
            // base.Update's result is ignored; completion comes only from m_Request, and the
            // manifest is published to AssetBundleManager then.
            base.Update();

            if (m_Request != null && m_Request.isDone)
            {
                AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
                return false;
            }
            else
                return true;
        }
    }

    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;    //AssetBundle that loaded
        public int m_ReferencedCount;       //Counter, if ==0, unload assetBundle    

        internal event System.Action unload;
        internal void OnUnload() {
            // Unload(false) keeps assets already loaded from the bundle; listeners run after the
            // bundle is unloaded.
            m_AssetBundle.Unload(false);
            unload?.Invoke();
        }

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            // The creator holds the first reference.
            m_ReferencedCount = 1;
        }
    }
}
