using System.Collections.Generic;
using UnityEngine;
using ZenleRix;

namespace AssetBundles
{
    /// <summary>
    /// Downloads and loads asset bundles from BaseDownloadingURL and keeps the loaded ones with a
    /// reference count. A bundle is loaded together with the bundles it depends on (as the manifest
    /// lists them); it counts as loaded once all of them are. The operations in progress are
    /// advanced every frame by the manager's object, which is created when needed.
    /// </summary>
    public class AssetBundleManager : MonoBehaviour
    {
        public static string BaseDownloadingURL { get; set; }

        public static AssetBundleManifest AssetBundleManifestObject { get; set; }

        private static AssetBundleManager instance;

        private static readonly Dictionary<string, LoadedAssetBundle> loadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
        private static readonly Dictionary<string, AssetBundleDownloadOperation> downloadingBundles = new Dictionary<string, AssetBundleDownloadOperation>();
        private static readonly Dictionary<string, string> downloadingErrors = new Dictionary<string, string>();
        private static readonly Dictionary<string, string[]> dependencies = new Dictionary<string, string[]>();
        private static readonly HashSet<string> downloadedBundles = new HashSet<string>();
        private static readonly List<AssetBundleLoadOperation> inProgressOperations = new List<AssetBundleLoadOperation>();

        private static void EnsureInstance()
        {
            if (instance == null)
            {
                GameObject managerObject = new GameObject("AssetBundleManager");
                DontDestroyOnLoad(managerObject);
                instance = managerObject.AddComponent<AssetBundleManager>();
            }
        }

        /// <summary>
        /// Starts loading the manifest bundle (named after the platform); the returned operation
        /// publishes the manifest when it is done.
        /// </summary>
        public static AssetBundleLoadManifestOperation Initialize(string manifestAssetBundleName)
        {
            LoadAssetBundleInternal(manifestAssetBundleName, false);
            EnsureInstance();

            AssetBundleLoadManifestOperation operation = new AssetBundleLoadManifestOperation(manifestAssetBundleName, "AssetBundleManifest", typeof(AssetBundleManifest));
            inProgressOperations.Add(operation);
            return operation;
        }

        /// <summary>
        /// The bundle if it and all its dependencies are loaded; error tells why a download failed.
        /// </summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            if (downloadingErrors.TryGetValue(assetBundleName, out error))
            {
                return null;
            }

            LoadedAssetBundle bundle;
            if (!loadedAssetBundles.TryGetValue(assetBundleName, out bundle))
            {
                return null;
            }

            string[] bundleDependencies;
            if (!dependencies.TryGetValue(assetBundleName, out bundleDependencies))
            {
                return bundle;
            }

            foreach (string dependency in bundleDependencies)
            {
                if (downloadingErrors.TryGetValue(dependency, out error))
                {
                    return null;
                }

                if (!loadedAssetBundles.ContainsKey(dependency))
                {
                    return null;
                }
            }

            return bundle;
        }

        public static bool IsBundleDownloaded(string assetBundleName)
        {
            return downloadedBundles.Contains(assetBundleName) || loadedAssetBundles.ContainsKey(assetBundleName);
        }

        public static bool IsBundleInProgress(string assetBundleName)
        {
            return downloadingBundles.ContainsKey(assetBundleName);
        }

        /// <summary>
        /// 0 to 1; 1 for a bundle that is downloaded or not asked for.
        /// </summary>
        public static float GetDownloadProgress(string assetBundleName)
        {
            AssetBundleDownloadOperation operation;
            if (downloadingBundles.TryGetValue(assetBundleName, out operation))
            {
                return operation.GetProgress();
            }

            return 1f;
        }

        /// <summary>
        /// Downloads the bundle and its dependencies; unless onlyDownload, they are loaded too and
        /// the bundle gains a reference.
        /// </summary>
        public static void LoadAssetBundle(string assetBundleName, bool onlyDownload)
        {
            bool isAlreadyProcessed = LoadAssetBundleInternal(assetBundleName, onlyDownload);
            if (!isAlreadyProcessed && !onlyDownload)
            {
                LoadDependencies(assetBundleName);
            }
            else if (onlyDownload)
            {
                foreach (string dependency in GetDependencies(assetBundleName))
                {
                    LoadAssetBundleInternal(dependency, true);
                }
            }
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, System.Type type)
        {
            LoadAssetBundle(assetBundleName, false);

            AssetBundleLoadAssetOperation operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type);
            inProgressOperations.Add(operation);
            return operation;
        }

        /// <summary>
        /// Drops one reference of the bundle and of its dependencies; a bundle without references
        /// is unloaded (assets already loaded from it stay).
        /// </summary>
        public static void UnloadAssetBundle(string assetBundleName)
        {
            UnloadAssetBundleInternal(assetBundleName);

            string[] bundleDependencies;
            if (dependencies.TryGetValue(assetBundleName, out bundleDependencies))
            {
                foreach (string dependency in bundleDependencies)
                {
                    UnloadAssetBundleInternal(dependency);
                }
                dependencies.Remove(assetBundleName);
            }
        }

        /// <summary>
        /// True when the bundle was already loaded or on its way (it then gains a reference).
        /// </summary>
        private static bool LoadAssetBundleInternal(string assetBundleName, bool onlyDownload)
        {
            LoadedAssetBundle bundle;
            if (loadedAssetBundles.TryGetValue(assetBundleName, out bundle))
            {
                if (!onlyDownload)
                {
                    bundle.m_ReferencedCount++;
                }
                return true;
            }

            AssetBundleDownloadOperation running;
            if (downloadingBundles.TryGetValue(assetBundleName, out running))
            {
                // A download-only request already running is replaced by one that also loads.
                if (onlyDownload || !running.OnlyDownload)
                {
                    return true;
                }
            }

            if (onlyDownload && downloadedBundles.Contains(assetBundleName))
            {
                return true;
            }

            downloadingErrors.Remove(assetBundleName);

            string url = BaseDownloadingURL + assetBundleName;
            WWW download = WWWProfiler.LoadFromCacheOrDownloadWWW(url, 0);
            downloadingBundles[assetBundleName] = new AssetBundleDownloadFromWebOperation(assetBundleName, download, onlyDownload);

            // The manager's object advances the download.
            EnsureInstance();
            return false;
        }

        private static void LoadDependencies(string assetBundleName)
        {
            string[] bundleDependencies = GetDependencies(assetBundleName);
            if (bundleDependencies.Length == 0)
            {
                return;
            }

            dependencies[assetBundleName] = bundleDependencies;
            foreach (string dependency in bundleDependencies)
            {
                LoadAssetBundleInternal(dependency, false);
            }
        }

        private static string[] GetDependencies(string assetBundleName)
        {
            if (AssetBundleManifestObject == null)
            {
                return new string[0];
            }

            return AssetBundleManifestObject.GetAllDependencies(assetBundleName);
        }

        private static void UnloadAssetBundleInternal(string assetBundleName)
        {
            LoadedAssetBundle bundle;
            if (!loadedAssetBundles.TryGetValue(assetBundleName, out bundle))
            {
                return;
            }

            if (--bundle.m_ReferencedCount <= 0)
            {
                bundle.OnUnload();
                loadedAssetBundles.Remove(assetBundleName);
            }
        }

        private void Update()
        {
            if (downloadingBundles.Count > 0)
            {
                List<string> finished = new List<string>();
                foreach (KeyValuePair<string, AssetBundleDownloadOperation> pair in downloadingBundles)
                {
                    AssetBundleDownloadOperation operation = pair.Value;
                    if (operation.Update())
                    {
                        continue;
                    }

                    finished.Add(pair.Key);

                    if (operation.Error != null)
                    {
                        downloadingErrors[pair.Key] = operation.Error;
                        Debug.LogError(operation.Error);
                        continue;
                    }

                    downloadedBundles.Add(pair.Key);
                    if (operation.assetBundle != null)
                    {
                        loadedAssetBundles[pair.Key] = operation.assetBundle;
                    }
                }

                foreach (string name in finished)
                {
                    downloadingBundles.Remove(name);
                }
            }

            for (int i = 0; i < inProgressOperations.Count;)
            {
                if (!inProgressOperations[i].Update())
                {
                    inProgressOperations.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        /// <summary>
        /// A restart destroys this object: the bundles are unloaded and everything is forgotten, so
        /// the next manager starts anew.
        /// </summary>
        private void OnDestroy()
        {
            if (instance != this)
            {
                return;
            }

            foreach (LoadedAssetBundle bundle in loadedAssetBundles.Values)
            {
                bundle.OnUnload();
            }

            loadedAssetBundles.Clear();
            downloadingBundles.Clear();
            downloadingErrors.Clear();
            dependencies.Clear();
            downloadedBundles.Clear();
            inProgressOperations.Clear();
            AssetBundleManifestObject = null;
            instance = null;
        }
    }
}
