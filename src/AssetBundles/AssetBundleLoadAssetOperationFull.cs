using UnityEngine;

namespace AssetBundles
{
    /// <summary>
    /// Loads one asset from a bundle: waits until AssetBundleManager has the bundle (and its
    /// dependencies) loaded, then loads the asset asynchronously. If the bundle fails, the
    /// operation ends with the download error and no asset.
    /// </summary>
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected string m_AssetBundleName;
        protected string m_AssetName;
        protected System.Type m_Type;
        protected AssetBundleRequest m_Request = null;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, System.Type type)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;
        }

        /// <summary>
        /// True while the bundle is still awaited; false once the asset request has started or the
        /// bundle has failed.
        /// </summary>
        public override bool Update()
        {
            if (m_Request != null)
            {
                return false;
            }

            string error;
            LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out error);
            if (error != null)
            {
                Error = error;
                return false;
            }

            if (bundle == null)
            {
                return true;
            }

            m_Request = bundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
            return false;
        }

        public override bool IsDone()
        {
            if (m_Request == null && Error != null)
            {
                return true;
            }

            return m_Request != null && m_Request.isDone;
        }

        /// <summary>
        /// Null until the asset is loaded, or when it is not a T.
        /// </summary>
        public override T GetAsset<T>()
        {
            if (m_Request != null && m_Request.isDone)
            {
                return m_Request.asset as T;
            }

            return null;
        }

        public override Object GetAsset(System.Type type)
        {
            if (m_Request != null && m_Request.isDone && m_Request.asset != null && type.IsInstanceOfType(m_Request.asset))
            {
                return m_Request.asset;
            }

            return null;
        }
    }
}
