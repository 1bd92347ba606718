/*
 * Caches loaded Unity sprites, game objects, textures and shaders in static dictionaries keyed by
 * name and asset type, puts a bundle or resource supplier chosen at Start in front of them, and
 * keeps pools of inactive prefab instances for reuse. Loads check the cache first and fall back to
 * a supplier; TryToAddAsset is the only code here that fills the caches, and the preload
 * coroutines poll those caches or the downloaded-bundle list frame by frame. Each preload entry
 * point first queues requests with the supplier, then starts a coroutine that waits for the
 * results and finally invokes the callback. Cache hits refresh a timestamp that
 * UnloadAssets_Coroutine uses to evict the oldest sprites and prefabs first. Static members reach
 * state through the singleton instance, so they need the AssetPool object to exist and its Start
 * to have run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using System.Xml.Serialization;
using Core.InGameModels;
using Core.InGameModels.Skills;
using Core.InitData;

/// <summary>
/// Almost all state is static and shared by every caller, while the suppliers and the parent
/// transform live on the singleton instance and are set up in Start.
/// </summary>
public class AssetPool : PersistentSingleton<AssetPool>
{
    /// <summary>
    /// Asset types served by the configured supplier and gated by AddAvailableAsset; Load and
    /// Unload send any other type to the resource supplier, and IsAssetAvailable treats any other
    /// type as always available.
    /// </summary>
    public static AssetType[] typesInBundles = new AssetType[] { AssetType.EntityPrefab, AssetType.SkinPrefab, AssetType.SkillPrefab, AssetType.GUIScene, AssetType.MapScene, AssetType.MapScenePrefab, AssetType.CardImage, AssetType.BorderTexture, AssetType.AudioEventPrefab, AssetType.Shader };

    /// <summary>
    /// Names of fallback prefabs that LoadDummyPrefabInstance loads when a requested prefab is
    /// missing; each must exist under the asset type of the prefab it replaces.
    /// </summary>
    public const string dummyMoverName = "DummyMover";

    public const string dummyAttackerName = "DummyAttacker";

    public const string dummyEntityName = "DummyEntity";

    public const string dummyEntitySkinName = "DummySkin";

    public const string dummySkillName = "DummySkill";

    public const string dummySpawnSkillName = "DummySpawnSkill";

    public const string dummyChestName = "DummyChest";

    public const string dummyMiscName = "DummyMisc";

    public const string dummyBuildableName = "DummyBuildable";

    /// <summary>
    /// Running total in MB of cache entries removed by TryToRemoveAsset; no code here subtracts
    /// from it, and GetFreeMemory adds it to the free-RAM reading.
    /// </summary>
    public static float releasedMemoryInMB;



    /// <summary>
    /// the supply type of resources
    /// Bundles uses the latest downloaded resources using the BundleSupplier, used for production
    /// Resourece uses the current game resources, both Assets and Project Resources folder, used for testing
    /// </summary>
    public AssetSupplyType SupplyType = AssetSupplyType.Bundles;



    /// <summary>
    /// These properties return the same dictionary objects the pool reads and writes, so an entry a
    /// caller adds or removes through them skips the timestamp and size handling done in
    /// TryToAddAsset and TryToRemoveAsset.
    /// </summary>
    public static Dictionary<AssetKey, SpriteAsset> SpriteAssets { get { return spriteAssets; } }
    public static Dictionary<AssetKey, GameObjectAsset> GameObjectAssets { get { return gameObjectAssets; } }
    public static Dictionary<AssetKey, TextureAsset> TextureAssets { get { return textureAssets; } }
    public static Dictionary<AssetKey, ShaderAsset> ShaderAssets { get { return shaderAssets; } }

    // hashtables for cached resources



    private static Dictionary<AssetKey, SpriteAsset> spriteAssets = new Dictionary<AssetKey, SpriteAsset>();

    /// <summary>
    /// Cached prefabs and other game objects; entries here are what UnloadUnusedAssets walks and
    /// what UnloadAssets_Coroutine may evict.
    /// </summary>
    private static Dictionary<AssetKey, GameObjectAsset> gameObjectAssets = new Dictionary<AssetKey, GameObjectAsset>();

    /// <summary>
    /// Texture lookups match only when the caller asks for Texture itself, because TryToLoadAsset
    /// and TryToAddAsset compare typeof(T) exactly.
    /// </summary>
    private static Dictionary<AssetKey, TextureAsset> textureAssets = new Dictionary<AssetKey, TextureAsset>();

    /// <summary>
    /// Shader entries are cached and looked up but are not considered by UnloadAssets_Coroutine or
    /// TryToRemoveAsset.
    /// </summary>
    private static Dictionary<AssetKey, ShaderAsset> shaderAssets = new Dictionary<AssetKey, ShaderAsset>();
    /// <summary>
    /// Bundle file names recorded by TryToAddBundle; PreloadScene_Coroutine and
    /// PreloadCategory_Coroutine wait until their bundle's name appears here.
    /// </summary>
    private static List<string> downloadedBundles = new List<string>();

    /// <summary>
    /// Per-key pools of inactive instances; TryToLoadPrefabInstance takes from the front and the
    /// PreloadPrefabInstances coroutines append at the end.
    /// </summary>
    private static Dictionary<AssetKey, List<GameObjectAsset>> prefabInstances = new Dictionary<AssetKey, List<GameObjectAsset>>();
    /// <summary>
    /// Keys of bundle-type assets registered through AddAvailableAsset; it is a List, so each
    /// Contains check scans it linearly.
    /// </summary>
    private static List<AssetKey> availableAssets = new List<AssetKey>();

    // a reference to access transform component faster
    private Transform Trans;

    // the supplier used by the asset pool
    private IAssetSupplier supplier;

    // for resources supplier agent
    private ResourceSupplier resourceSupplier;

    /// <summary>
    /// Set in Start; before that it holds the default DateTime, so timestamps taken earlier are
    /// measured from a different origin than later ones.
    /// </summary>
    private static DateTime epochStart;
    /// <summary>
    /// Name of the map scene prefab last preloaded by PreloadScene_Coroutine; UnloadUnusedAssets
    /// skips that prefab so the current map stays cached.
    /// </summary>
    private static string lastLoadedMapScenePrefabName;

    public static IAssetSupplier Supplier
    {
        // Stays null until Start has assigned a supplier, so Load, the size predictions and the
        // queue methods depend on Start having run first.
        get { return PersistentSingleton<AssetPool>.instance.supplier; }
    }

    public static bool IsReady
    {
        // Reports false while the instance or its supplier is missing, so callers can poll this
        // before the first Load.
        get { return instance != null && Supplier != null && Supplier.IsReady; }
    }

    public static List<string> DownloadedBundles
    {
        get { return downloadedBundles; }
    }

    /// <summary>
    /// Duplicate registrations are ignored; a type not in typesInBundles passes the
    /// IsAssetAvailable check already and is never added to the list.
    /// </summary>
    public static void AddAvailableAsset(AssetKey assetKey)
    {
        if (IsAssetAvailable(assetKey) == false)
        {
            availableAssets.Add(assetKey);
        }
    }

    public static bool IsAssetAvailable(AssetKey assetKey)
    {
        // Equivalent to "not a bundle type, or registered": for example, a CardImage key counts
        // only after AddAvailableAsset, while a type outside typesInBundles always counts.
        return (typesInBundles.Contains(assetKey.Type) == false) ||
               (typesInBundles.Contains(assetKey.Type) == true && availableAssets.Contains(assetKey));
    }

    public static AssetKey GetAssetKey(string name, AssetType type)
    {
        return new AssetKey(name, type);
    }

    /// <summary>
    /// Seconds since epochStart; only the ordering of timestamps matters here, because
    /// UnloadAssets_Coroutine sorts cache entries by it to evict the oldest first.
    /// </summary>
    public static double GetTimestamp()
    {
        return (TimeManager.CurrentUTCTime - epochStart).TotalSeconds;
    }

    public static long PredictDownloadSize(string name, AssetType type)
    {
        return Supplier.PredictDownloadSize(name, type);
    }

    public static long PredictDownloadSize(AssetType type)
    {
        return Supplier.PredictDownloadSize(type);
    }

    public static long PredictMemoryAllocation<T>(string name, AssetType type) where T : UnityEngine.Object
    {
        return Supplier.PredictMemoryAllocation<T>(name, type);
    }

    /// <summary>
    /// Raised once per instance made by PreloadPrefabInstances_Coroutine, for example to drive a
    /// progress display.
    /// </summary>
    public static event System.Action onPrefabInstancePreloaded;
    /// <summary>
    /// Raised once per key awaited by the list form of Preload_Coroutine, including keys that were
    /// already cached.
    /// </summary>
    public static event System.Action onAssetPreloaded;

    public static void Preload<T>(AssetKey[] assetKeys, Action onAllPreloaded,
        BundlePreloadType preloadType = BundlePreloadType.DownloadAndPreload,
        BundleDownloadPriority downloadPriority = BundleDownloadPriority.High) where T : UnityEngine.Object
    {
        // Where is lazy, so the availability filter runs again each time the sequence is walked,
        // once by the queue step and once by the coroutine.
        var keysToPreload = assetKeys.Where(IsAssetAvailable);
        // Requests go to the supplier before the waiting coroutine starts, so the waits below see
        // loads that are already under way.
        instance.Preload_Queue<T>(keysToPreload, preloadType, downloadPriority);
        instance.StartCoroutine(PersistentSingleton<AssetPool>.instance.Preload_Coroutine<T>(keysToPreload, preloadType, onAllPreloaded));
    }

    public static Coroutine PreloadCoroutine<T>(AssetKey[] assetKeys, Action onAllPreloaded,
        BundlePreloadType preloadType = BundlePreloadType.DownloadAndPreload,
        BundleDownloadPriority downloadPriority = BundleDownloadPriority.High) where T : UnityEngine.Object
    {
        // Same as Preload, but the Coroutine is returned so a caller can yield on it instead of
        // relying only on the callback.
        var keysToPreload = assetKeys.Where(IsAssetAvailable);
        instance.Preload_Queue<T>(keysToPreload, preloadType, downloadPriority);
        return instance.StartCoroutine(instance.Preload_Coroutine<T>(keysToPreload, preloadType, onAllPreloaded));
    }

    /// <summary>
    /// Scenes default to OnlyDownload; each scene is then awaited in turn, and a map scene also
    /// waits for its same-named map prefab.
    /// </summary>
    public static void PreloadScenes(AssetKey[] assetKeys, Action onAllPreloaded,
        BundlePreloadType preloadType = BundlePreloadType.OnlyDownload,
        BundleDownloadPriority downloadPriority = BundleDownloadPriority.High)
    {
        var keysToPreload = assetKeys.Where(IsAssetAvailable);
        instance.PreloadScenes_Queue(keysToPreload, preloadType, downloadPriority);
        instance.StartCoroutine(instance.PreloadScenes_Coroutine(keysToPreload, onAllPreloaded, preloadType, downloadPriority));
    }

    public static void PreloadCategories(AssetType[] assetTypes, Action onAllPreloaded,
        BundlePreloadType preloadType = BundlePreloadType.DownloadAndPreload,
        BundleDownloadPriority downloadPriority = BundleDownloadPriority.High)
    {
        // Categories are not filtered by IsAssetAvailable; each one is queued as a whole type with
        // the supplier.
        instance.PreloadCategories_Queue(assetTypes, preloadType, downloadPriority);
        instance.StartCoroutine(instance.PreloadCategories_Coroutine(assetTypes, preloadType, onAllPreloaded));
    }

    public static void PreloadBatch(AssetPreloadData[] preloadData, Action onAllPreloaded,
        BundleDownloadPriority downloadPriority = BundleDownloadPriority.High)
    {
        // Category items skip the availability filter, because their key names a whole asset type
        // rather than a single asset.
        var keysToPreload = preloadData.Where(a => a.isCategory || !a.isCategory && IsAssetAvailable(a.assetKey));
        instance.PreloadBatch_Queue(keysToPreload, downloadPriority);
        instance.StartCoroutine(instance.PreloadBatch_Coroutine(keysToPreload, onAllPreloaded));
    }

    public static T Load<T>(string name, AssetType type) where T : UnityEngine.Object
    {
        // A supplier that is not ready only produces a warning; the load still goes ahead through
        // the cache and then the supplier.
        if (Supplier.IsReady == false)
        {
            Debug.LogWarning("Failed to load " + name + " of type " + type +
                             ": AssetPool's supplier is not ready!");
        }

        // The cache wins: a hit refreshes the entry's timestamp and no supplier is called.
        T asset = TryToLoadAsset<T>(name, type);

        if (asset == null)
        {
            // Bundle types go to the configured supplier and all other types to the resource
            // supplier; with the Resources supply type both paths reach the same component.
            if (typesInBundles.Contains(type))
            {
                asset = Supplier.Load<T>(name, type);
            }
            else
            {
                asset = instance.resourceSupplier.Load<T>(name, type);
            }
        }

        return asset;
    }

    /// <summary>
    /// Only the dictionary matching typeof(T) exactly is searched, so asking for Texture2D, for
    /// example, returns null even when the texture is cached as Texture.
    /// </summary>
    public static T TryToLoadAsset<T>(string name, AssetType type) where T : UnityEngine.Object
    {
        AssetKey assetKey = GetAssetKey(name, type);

        Asset asset;

        #region Sprite

        if (typeof(T) == typeof(Sprite) && spriteAssets.ContainsKey(assetKey))
        {
            asset = spriteAssets[assetKey];

            // update timestamp
            asset.Timestamp = GetTimestamp();

            return (T)NotifyAndReturn(name, ((SpriteAsset)asset).Sprite);
        }

        #endregion

        #region GameObject

        if (typeof(T) == typeof(GameObject) && gameObjectAssets.ContainsKey(assetKey))
        {
            asset = gameObjectAssets[assetKey];

            // update timestamp
            asset.Timestamp = GetTimestamp();

            return (T)NotifyAndReturn(name, ((GameObjectAsset)asset).GameObject);
        }

        #endregion

        #region Texture

        if (typeof(T) == typeof(Texture) && textureAssets.ContainsKey(assetKey))
        {
            asset = textureAssets[assetKey];

            // update timestamp
            asset.Timestamp = GetTimestamp();

            return (T)NotifyAndReturn(name, ((TextureAsset)asset).Texture);
        }

        #endregion

        #region Shader

        if (typeof(T) == typeof(Shader) && shaderAssets.ContainsKey(assetKey))
        {
            asset = shaderAssets[assetKey];

            // update timestamp
            asset.Timestamp = GetTimestamp();

            return (T)NotifyAndReturn(name, ((ShaderAsset)asset).Shader);
        }

        #endregion

        // Also reached for any T other than the four cached types.
        return null;
    }

    public static void TryToAddAsset<T>(string name, AssetType type, UnityEngine.Object resource) where T : UnityEngine.Object
    {
        TryToAddAsset<T>(name, type, resource, string.Empty);
    }

    /// <summary>
    /// The first entry added for a key wins; a later call with the same key is ignored, but
    /// AllocateAssetSize is still asked for the size before that check.
    /// </summary>
    public static void TryToAddAsset<T>(string name, AssetType type, UnityEngine.Object resource, string bundleName) where T : UnityEngine.Object
    {
        if (resource == null)
        {
            return;
        }

        // setup possible error with 0 size asset after being loaded here as autoloaded
        int assetSize = Supplier.AllocateAssetSize<T>(name, type);
        AssetKey assetKey = GetAssetKey(name, type);

        // Dispatch is on the generic argument, not on the object's runtime type, so the cast in
        // each branch throws if resource does not match T.
        if (typeof(T) == typeof(Sprite))
        {
            if (spriteAssets.ContainsKey(assetKey) == false)
            {
                spriteAssets.Add(assetKey, new SpriteAsset((Sprite)resource, GetTimestamp(), bundleName, assetSize));
            }
        }
        else if (typeof(T) == typeof(GameObject))
        {
            if (gameObjectAssets.ContainsKey(assetKey) == false)
            {
                gameObjectAssets.Add(assetKey, new GameObjectAsset((GameObject)resource, GetTimestamp(), bundleName, assetSize));
            }
        }
        else if (typeof(T) == typeof(Texture))
        {
            if (textureAssets.ContainsKey(assetKey) == false)
            {
                textureAssets.Add(assetKey, new TextureAsset((Texture)resource, GetTimestamp(), bundleName, assetSize));
            }
        }
        else if (typeof(T) == typeof(Shader))
        {
            if (shaderAssets.ContainsKey(assetKey) == false)
            {
                shaderAssets.Add(assetKey, new ShaderAsset((Shader)resource, GetTimestamp(), bundleName, assetSize));
            }
        }
        else
        {
            Debug.LogError("Unsupported type: " + typeof(T)
                + " Object name: " + name
                + " AssetType: " + type);
        }
    }

    public static void TryToAddAsset(string name, AssetType type, UnityEngine.Object resource, Type resourceType)
    {
        TryToAddAsset(name, type, resource, resourceType, string.Empty);
    }

    /// <summary>
    /// Same as the generic overload, but dispatched on a runtime Type; the size is asked for only
    /// inside a matching branch, so an unsupported type reaches only the error log.
    /// </summary>
    public static void TryToAddAsset(string name, AssetType type, UnityEngine.Object resource, Type resourceType, string bundleName)
    {
        if (resource == null)
            return;

        // setup possible error with 0 size asset after being loaded here as autoloaded
        AssetKey assetKey = GetAssetKey(name, type);

        if (resourceType == typeof(Sprite))
        {
            var assetSize = Supplier.AllocateAssetSize<Sprite>(name, type);
            if (spriteAssets.ContainsKey(assetKey) == false)
            {
                spriteAssets.Add(assetKey, new SpriteAsset((Sprite)resource, GetTimestamp(), assetSize));
            }
        }
        else if (resourceType == typeof(GameObject))
        {
            var assetSize = Supplier.AllocateAssetSize<GameObject>(name, type);
            if (gameObjectAssets.ContainsKey(assetKey) == false)
            {
                gameObjectAssets.Add(assetKey, new GameObjectAsset((GameObject)resource, GetTimestamp(), assetSize));
            }
        }
        else if (resourceType == typeof(Texture))
        {
            var assetSize = Supplier.AllocateAssetSize<Texture>(name, type);
            if (textureAssets.ContainsKey(assetKey) == false)
            {
                textureAssets.Add(assetKey, new TextureAsset((Texture)resource, GetTimestamp(), assetSize));
            }
        }
        else if (resourceType == typeof(Shader))
        {
            var assetSize = Supplier.AllocateAssetSize<Shader>(name, type);
            if (shaderAssets.ContainsKey(assetKey) == false)
            {
                shaderAssets.Add(assetKey, new ShaderAsset((Shader)resource, GetTimestamp(), assetSize));
            }
        }
        else
        {
            Debug.LogError("Unsupported type: " + resourceType
                + " Object name: " + name
                + " AssetType: " + type);
        }
    }

    /// <summary>
    /// Adding a name ends the waits in PreloadScene_Coroutine and PreloadCategory_Coroutine for
    /// that bundle.
    /// </summary>
    public static void TryToAddBundle(string bundleFileName)
    {
        if (downloadedBundles.Contains(bundleFileName) == false)
        {
            downloadedBundles.Add(bundleFileName);
        }
    }

    /// <summary>
    /// Tests only whether the asset is already cached, unlike the single-argument IsAssetAvailable,
    /// which tests registration; it also leaves the timestamp unchanged.
    /// </summary>
    public static bool IsAssetAvailable<T>(string name, AssetType type) where T : UnityEngine.Object
    {
        AssetKey assetKey = GetAssetKey(name, type);

            #region Sprite

        if (typeof(T) == typeof(Sprite) && spriteAssets.ContainsKey(assetKey))
            return true;

            #endregion

            #region GameObject

        if (typeof(T) == typeof(GameObject) && gameObjectAssets.ContainsKey(assetKey))
            return true;

            #endregion

            #region Texture

        if (typeof(T) == typeof(Texture) && textureAssets.ContainsKey(assetKey))
            return true;

            #endregion

            #region Shader

        if (typeof(T) == typeof(Shader) && shaderAssets.ContainsKey(assetKey))
            return true;

            #endregion

        return false;
    }

    /// <summary>
    /// Only entity, skin and skill prefab types are released; any other type returns at once and
    /// stays cached.
    /// </summary>
    public static void Unload<T>(string name, AssetType type) where T : UnityEngine.Object
    {
        if (type != AssetType.EntityPrefab &&
            type != AssetType.SkinPrefab &&
            type != AssetType.SkillPrefab)
            return;

        // The cached object is needed to hand it to the supplier, and fetching it through
        // TryToLoadAsset also refreshes its timestamp just before removal.
        T asset = TryToLoadAsset<T>(name, type);

        if (asset != null)
        {
            // The cache entry goes first, so later loads miss the cache and go back to the
            // supplier.
            TryToRemoveAsset<T>(name, type, asset);

            if (typesInBundles.Contains(type))
            {
                Supplier.Unload(asset, name, type);
            }
            else
            {
                instance.resourceSupplier.Unload(asset, name, type);
            }
        }
    }



    /// <summary>
    /// Removes the entry from the sprite, texture or game object map and adds its Size converted to
    /// MB to releasedMemoryInMB; for example a Size of 3145728 adds 3145728 / 1024 / 1024 = 3.
    /// Shader entries are not handled here.
    /// </summary>
    public static void TryToRemoveAsset<T>(string name, AssetType type, UnityEngine.Object resource) where T : UnityEngine.Object
    {
        if (resource == null)
            return;

        AssetKey assetKey = GetAssetKey(name, type);

        if (typeof(T) == typeof(Sprite))
        {
            if (spriteAssets.ContainsKey(assetKey) == true)
            {
                float assetSizeInMB = spriteAssets[assetKey].Size / 1024f / 1024f;
                releasedMemoryInMB += assetSizeInMB;

                spriteAssets.Remove(assetKey);
                Debug.Log("Current Sprite resources: " + spriteAssets.Count);
            }
        }

        if (typeof(T) == typeof(Texture))
        {
            if (textureAssets.ContainsKey(assetKey) == true)
            {
                float assetSizeInMB = textureAssets[assetKey].Size / 1024f / 1024f;
                releasedMemoryInMB += assetSizeInMB;

                textureAssets.Remove(assetKey);
                Debug.Log("Current Texture resources: " + textureAssets.Count);
            }
        }

        if (typeof(T) == typeof(GameObject))
        {
            if (gameObjectAssets.ContainsKey(assetKey) == true)
            {
                float assetSizeInMB = gameObjectAssets[assetKey].Size / 1024f / 1024f;
                releasedMemoryInMB += assetSizeInMB;

                gameObjectAssets.Remove(assetKey);
            }
        }
    }

    /// <summary>
    /// Fire-and-forget: the pool is topped up by a coroutine, so the caller cannot wait for it
    /// through this method.
    /// </summary>
    public static void PreloadPrefabInstancesMinimum(string name, AssetType type, int minNumber, bool isGUIPrefab = false)
    {
        instance.StartCoroutine(instance.PreloadPrefabInstancesMinimum_Coroutine(name, type, minNumber, isGUIPrefab));
    }

    public static void PreloadPrefabInstancesMinimum(GameObject prefab, AssetType type, int minNumber, bool isGUIPrefab = false)
    {
        instance.StartCoroutine(instance.PreloadPrefabInstancesMinimum_Coroutine(prefab, type, minNumber, isGUIPrefab));
    }

    /// <summary>
    /// Unlike the Minimum variants, this always adds num new instances, whatever the pool already
    /// holds.
    /// </summary>
    public static void PreloadPrefabInstances(string name, AssetType type, int num, bool isGUIPrefab = false)
    {
        instance.StartCoroutine(instance.PreloadPrefabInstances_Coroutine(name, type, num, isGUIPrefab));
    }

    /// <summary>
    /// Takes a pooled instance if one exists, otherwise makes a new one from the loaded prefab. A
    /// pooled instance keeps its current parent and gets position, local rotation and unit scale
    /// reset, while a new one keeps the prefab's scale and is parented to the pool.
    /// </summary>
    public static GameObject LoadPrefabInstance(string name, AssetType type, Vector3 position, Quaternion rotation, bool onlyTry = false)
    {
        var instance = TryToLoadPrefabInstance(name, type);

        if (instance == null)
        {
            instance = CreatePrefabInstance(name, type, position, rotation, onlyTry);
        }
        else
        {
            instance.transform.position = position;
            instance.transform.localRotation = rotation;
            instance.transform.localScale = Vector3.one;
        }

        // Pooled and new instances are both inactive until here, so the caller always receives an
        // active object or null.
        if (instance != null)
            instance.SetActive(true);

        return instance;
    }

    [Obsolete("Use method with GameObject as first argument to be sure that, there will not be duplicated assets in memory.")]
    public static GameObject LoadPrefabInstanceForGUI(string name, AssetType type, Vector3 position, Quaternion rotation, RectTransform parent)
    {
        var instance = TryToLoadPrefabInstance(name, type);

        if (instance == null)
        {
            instance = CreatePrefabInstanceForGUI(name, type, position, rotation, parent);
        }
        else
        {
            // A reused GUI instance is moved under the requested parent and placed by anchored
            // position, like a newly made one.
            var rectTransform = instance.GetComponent<RectTransform>();
            rectTransform.SetParent(parent);
            rectTransform.anchoredPosition = position;
            rectTransform.localRotation = rotation;
            rectTransform.localScale = Vector3.one;
        }

        if (instance != null)
            instance.SetActive(true);

        return instance;
    }

    /// <summary>
    /// The prefab's name is the pool key, and a newly made instance is copied from the prefab
    /// passed in, not from a cache lookup.
    /// </summary>
    public static GameObject LoadPrefabInstanceForGUI(GameObject prefab, AssetType type, Vector3 position, Quaternion rotation, RectTransform parent)
    {
        var instance = TryToLoadPrefabInstance(prefab.name, type);

        if (instance == null)
        {
            instance = CreatePrefabInstanceForGUI(prefab, type, position, rotation, parent);
        }
        else
        {
            var rectTransform = instance.GetComponent<RectTransform>();
            rectTransform.SetParent(parent);
            rectTransform.anchoredPosition = position;
            rectTransform.localRotation = rotation;
            rectTransform.localScale = Vector3.one;
        }

        instance.SetActive(true);

        return instance;
    }

    public static T LoadPrefabInstance<T>(string name, AssetType type, Vector3 position, Quaternion rotation) where T : Component
    {
        var go = LoadPrefabInstance(name, type, position, rotation);

        return go != null ? go.GetComponent<T>() : null;
    }

    /// <summary>
    /// The AssetType is chosen from the component type; any type not listed, including Mover and
    /// Attacker, falls back to EntityPrefab. With onlyTry set, a missing asset or component returns
    /// null with no error log and no dummy.
    /// </summary>
    public static T LoadPrefabInstance<T>(string name, Vector3 position, Quaternion rotation, bool onlyTry = false) where T : Component
    {
        AssetType type = AssetType.EntityPrefab;

        if (typeof(T) == typeof(Entity))
        {
            type = AssetType.EntityPrefab;
        }
        else if (typeof(T) == typeof(EntitySkin))
        {
            type = AssetType.SkinPrefab;
        }
        else if (typeof(T) == typeof(Skill))
        {
            type = AssetType.SkillPrefab;
        }
        else if (typeof(T) == typeof(CollectableObject))
        {
            type = AssetType.CollectableObjectPrefab;
        }
        else if (typeof(T) == typeof(UserChestSkin) || typeof(T) == typeof(UserChestWorkerSkin))
        {
            type = AssetType.SkinPrefab;
        }
        else if (typeof(T) == typeof(MiscUnitView))
        {
            type = AssetType.SkinPrefab;
        }
        else if (typeof(T) == typeof(BuildableEnvironmentSkin))
        {
            type = AssetType.SkinPrefab;
        }
        else if (typeof(T) == typeof(UserChestWorkerView) || typeof(T) == typeof(UserChestView))
        {
            type = AssetType.EntityPrefab;
        }

        var instance = LoadPrefabInstance(name, type, position, rotation, onlyTry);

        // A missing prefab is replaced by a dummy of the same asset type, so code expecting a
        // component of type T can keep running.
        if (instance == null && !onlyTry)
        {
            Debug.LogError("Missng asset: " + name + " of type: " + typeof(T));
            instance = LoadDummyPrefabInstance<T>(name, type, position, rotation);
        }

        var component = instance != null ? instance.GetComponent<T>() : null;

        if (component == null && !onlyTry)
        {
            Debug.LogError("No component of type " + typeof(T) + " in " + name + " object: " + instance, instance);
        }

        return component;
    }

    /// <summary>
    /// Each dummy is loaded with the missing asset's own AssetType. These loads use the non-generic
    /// LoadPrefabInstance, which has no dummy fallback, so a missing dummy ends in null and cannot
    /// recurse.
    /// </summary>
    private static GameObject LoadDummyPrefabInstance<T>(string assetName, AssetType assetType, Vector3 position, Quaternion rotation)
    {
        Type type = typeof(T);

        if (type == typeof(Entity) || type == typeof(Mover) || type == typeof(Attacker))
        {
            // Mover and Attacker get their own dummies; any other type in this group gets the
            // generic entity dummy.
            if (type == typeof(Mover))
            {
                return LoadPrefabInstance(dummyMoverName, assetType, position, rotation, false);
            }

            if (type == typeof(Attacker))
            {
                return LoadPrefabInstance(dummyAttackerName, assetType, position, rotation, false);
            }

            return LoadPrefabInstance(dummyEntityName, assetType, position, rotation, false);
        }

        if (type == typeof(EntitySkin))
        {
            return LoadPrefabInstance(dummyEntitySkinName, assetType, position, rotation, false);
        }

        if (type == typeof(Skill))
        {
            // The test is a case-sensitive substring match on the requested name, so for example
            // "FireSpawnWave" gets the spawn-skill dummy.
            if (assetName.Contains("Spawn"))
            {
                return LoadPrefabInstance(dummySpawnSkillName, assetType, position, rotation, false);
            }

            return LoadPrefabInstance(dummySkillName, assetType, position, rotation, false);
        }

        if (type == typeof(UserChestSkin))
        {
            return LoadPrefabInstance(dummyChestName, assetType, position, rotation, false);
        }

        if (type == typeof(MiscUnitView))
        {
            return LoadPrefabInstance(dummyMiscName, assetType, position, rotation, false);
        }

        if (type == typeof(BuildableEnvironmentSkin))
        {
            return LoadPrefabInstance(dummyBuildableName, assetType, position, rotation, false);
        }

        // Reached for types with no dummy, such as UserChestWorkerSkin or the chest views.
        Debug.LogError("Missng dummy asset of type: " + type);

        return null;
    }

    /// <summary>
    /// Destroys only instances still waiting in the pool; instances already handed out by
    /// LoadPrefabInstance are no longer in the list and are left alone.
    /// </summary>
    public static void UnloadPrefabInstances(string name, AssetType type)
    {
        AssetKey assetKey = GetAssetKey(name, type);

        if (prefabInstances.ContainsKey(assetKey) == true)
        {
            foreach (var inst in prefabInstances[assetKey])
            {
                // Object.Destroy takes effect after the current update loop, which is why
                // UnloadAssets_Coroutine waits for the end of the frame before unloading the
                // prefab itself.
                Destroy(inst.GameObject);
            }

            prefabInstances.Remove(assetKey);
        }

        Debug.Log("Current prefabs with preloaded instances: " + prefabInstances.Count);
    }

    public static void UnloadPrefabInstances()
    {
        // The dictionary is not changed inside the loop, so walking Keys directly is allowed; it
        // is cleared only afterwards.
        foreach (var key in prefabInstances.Keys)
        {
            // unload prefab instances;
            foreach (var inst in prefabInstances[key])
            {
                Destroy(inst.GameObject);
            }
        }
        prefabInstances.Clear();

        Debug.Log("Current prefabs with preloaded instances: " + prefabInstances.Count);
    }

    /// <summary>
    /// Fire-and-forget wrapper; the eviction spreads over frames because it waits a frame end after
    /// destroying each prefab's pooled instances.
    /// </summary>
    public static void UnloadAssets(long bytesNeeded)
    {
        instance.StartCoroutine(instance.UnloadAssets_Coroutine(bytesNeeded));
    }

    public static void UnloadUnusedAssets()
    {
        double currentTimestamp = GetTimestamp();

        // The keys are copied first because Unload removes entries from gameObjectAssets, and
        // changing a dictionary while walking its Keys throws InvalidOperationException.
        var objectsToRemove = gameObjectAssets.Keys.ToList();

        // unload unused prefabs
        foreach (var key in objectsToRemove)
        {
            // The first chest's package, the first chest worker's package and its skin stay
            // cached; these lookups index element 0, so the Chests and UserChestWorkers lists must
            // be non-empty.
            if (key.Type == AssetType.EntityPrefab && key.Name == PersistentSingleton<InitDataManager>.instance.Chests[0].packageName)
                continue;

            if (key.Type == AssetType.EntityPrefab && key.Name == PersistentSingleton<InitDataManager>.instance.UserChestWorkers[0].packageName)
                continue;

            if (key.Type == AssetType.SkinPrefab && key.Name == PersistentSingleton<InitDataManager>.instance.UserChestWorkers[0].workerSkinName)
                continue;

            // Keeps the map prefab last preloaded by PreloadScene_Coroutine.
            if (key.Type == AssetType.MapScenePrefab && key.Name == lastLoadedMapScenePrefabName)
                continue;
            // Unload releases only entity, skin and skill prefabs, so any other game object type
            // stays cached after this pass.
            Unload<GameObject>(key.Name, key.Type);
        }
        objectsToRemove.Clear();
    }

    public static float GetFreeMemory()
    {
        float memInBytes = float.PositiveInfinity;

        // Adds the MB total released by TryToRemoveAsset to the drive-space helper's free-RAM
        // reading.
        memInBytes = ZenleRix.CheckDriveSpace.GetFreeRam() + releasedMemoryInMB;

        return memInBytes;
    }

    #region Monobehaviour

    private void Start()
    {
        // The demo check must come before the switch below, because the switch reads SupplyType to
        // pick the supplier.
        if (VersionManager.VersionInfo.buildStage == Stage.DEMO)
        {
            Debug.Log("Set supply type to resource - DEMO MODE");
            this.SupplyType = AssetSupplyType.Resources;
        }

        // get a direct reference to access Transform component faster
        this.Trans = this.transform;

        // Sets the origin for GetTimestamp; the 8 in the hour field is kept as written.
        epochStart = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);

        // Always created, because Load and Unload send non-bundle types to it whatever SupplyType
        // is.
        this.resourceSupplier = this.gameObject.AddComponent<ResourceSupplier>();

        switch (this.SupplyType)
        {
            case AssetSupplyType.Bundles:
                this.supplier = this.gameObject.AddComponent<BundleSupplier>();
                break;
            
            case AssetSupplyType.Resources:
                // With Resources the same component serves both paths, so bundle and non-bundle
                // types load identically.
                this.supplier = this.resourceSupplier;
                break;
        }
    }
    #endregion Monobehaviour


    #region Preloading methods

    private void Preload_Queue<T>(IEnumerable<AssetKey> assetKeys,
        BundlePreloadType preloadType,
        BundleDownloadPriority downloadPriority) where T : UnityEngine.Object
    {
        foreach (var assetKey in assetKeys)
        {
            Preload_Queue<T>(assetKey, preloadType, downloadPriority);
        }
    }

    /// <summary>
    /// Every fifth valid key is awaited inline before more are started, and the rest are started at
    /// once and awaited after the loop. With 7 keys: 1 to 4 start, 5 runs to completion, 6 and 7
    /// start, then 1 to 4, 6 and 7 are awaited in order. Null keys are logged and skipped without
    /// counting.
    /// </summary>
    IEnumerator Preload_Coroutine<T>(IEnumerable<AssetKey> assetKeys,
        BundlePreloadType preloadType,
        Action onAllPreloaded) where T : UnityEngine.Object
    {
        if (assetKeys == null)
        {
            if (onAllPreloaded != null) onAllPreloaded();

            yield break;
        }

        List<Coroutine> coroutinesToWait = new List<Coroutine>();

        int counter = 0;

        foreach (var assetKey in assetKeys)
        {
            if (assetKey == null)
            {
                Debug.LogError("Null asset key");

                continue;
            }

            counter++;

            if (counter % 5 == 0)
            {
                yield return StartCoroutine(Preload_Coroutine<T>(assetKey, preloadType));

                if (onAssetPreloaded != null)
                    onAssetPreloaded();
            }
            else
            {
                coroutinesToWait.Add(StartCoroutine(Preload_Coroutine<T>(assetKey, preloadType)));
            }
        }

        // Yielding on an already finished coroutine resumes on the next frame, so waiting in list
        // order still finishes after the slowest one.
        foreach (var coroutine in coroutinesToWait)
        {
            yield return coroutine;

            if (onAssetPreloaded != null)
                onAssetPreloaded();
        }

        if (onAllPreloaded != null)
        {
            onAllPreloaded();
        }
    }

    /// <summary>
    /// Asks the supplier only when the asset is not cached yet; the bundle lookup inside the try
    /// only logs, and any exception from it is logged so the preload still goes on.
    /// </summary>
    private void Preload_Queue<T>(AssetKey assetKey,
        BundlePreloadType preloadType,
        BundleDownloadPriority downloadPriority) where T : UnityEngine.Object
    {

        try
        {
            // Reads the BundleSupplier singleton directly, even when the pool runs with the
            // Resources supplier.
            var file = PersistentSingleton<BundleSupplier>.instance.BundleFileList.GetBundleFile(assetKey.Name, assetKey.Type);
            Debug.Log("Preload_Queue asset " + assetKey.Name + " type: " + assetKey.Type + " path: " + file.bundlePath + " fileSize: " + file.totalBundleSize);
            GameFlowAnalyser.RegisterFlowPoint("[AssetPool]Preload " + assetKey);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
        }

        T resource = TryToLoadAsset<T>(assetKey.Name, assetKey.Type);

        if (resource == null)
        {
            supplier.Preload<T>(assetKey.Name, assetKey.Type, preloadType, downloadPriority);
        }
        GameFlowAnalyser.RegisterEndFlowPoint("[AssetPool]Preload " + assetKey, true);
    }

    /// <summary>
    /// With OnlyDownload it returns right away; otherwise it waits frame by frame until the key
    /// appears in the dictionary for T. TryToAddAsset is the only code here that inserts, and
    /// nothing else ends this wait.
    /// </summary>
    IEnumerator Preload_Coroutine<T>(AssetKey assetKey,
        BundlePreloadType preloadType) where T : UnityEngine.Object
    {
        GameFlowAnalyser.RegisterFlowPoint("[AssetPool]Preload coroutine " + assetKey);

        if (preloadType != BundlePreloadType.OnlyDownload)
        {
            // load it first to cache resource
            T resource = TryToLoadAsset<T>(assetKey.Name, assetKey.Type);

            // we have to wait for the resource to appear in the hashtable
            if (resource == null)
            {
                // A fresh key with the same name and type is built for the lookup, in the same way
                // TryToAddAsset builds the keys it inserts.
                AssetKey dictKey = GetAssetKey(assetKey.Name, assetKey.Type);

                if (typeof(T) == typeof(Sprite))
                {
                    while (spriteAssets.ContainsKey(dictKey) == false)
                    {
                        yield return null;
                    }
                }
                else if (typeof(T) == typeof(GameObject))
                {
                    while (gameObjectAssets.ContainsKey(dictKey) == false)
                    {
                        yield return null;
                    }
                }
                else if (typeof(T) == typeof(Texture))
                {
                    while (textureAssets.ContainsKey(dictKey) == false)
                    {
                        yield return null;
                    }
                }
                else if (typeof(T) == typeof(Shader))
                {
                    while (shaderAssets.ContainsKey(dictKey) == false)
                    {
                        yield return null;
                    }
                }
            }
        }

        GameFlowAnalyser.RegisterEndFlowPoint("[AssetPool]Preload coroutine " + assetKey, true);
    }

    private void PreloadScenes_Queue(IEnumerable<AssetKey> assetKeys,
        BundlePreloadType preloadType,
        BundleDownloadPriority downloadPriority)
    {
        foreach (var assetKey in assetKeys)
        {
            PreloadScene_Queue(assetKey, preloadType, downloadPriority);
        }
    }

    /// <summary>
    /// Scenes are awaited one at a time, in the given order.
    /// </summary>
    IEnumerator PreloadScenes_Coroutine(IEnumerable<AssetKey> assetKeys,
        Action onAllPreloaded,
        BundlePreloadType preloadType,
        BundleDownloadPriority downloadPriority)
    {
        foreach (var assetKey in assetKeys)
        {
            yield return StartCoroutine(PreloadScene_Coroutine(assetKey, preloadType));
        }

        if (onAllPreloaded != null)
        {
            onAllPreloaded();
        }
    }

    /// <summary>
    /// A map scene also queues a GameObject preload of the map scene prefab with the same name, so
    /// that prefab is requested along with the scene.
    /// </summary>
    private void PreloadScene_Queue(AssetKey assetKey,
        BundlePreloadType preloadType,
        BundleDownloadPriority downloadPriority)
    {
        GameFlowAnalyser.RegisterFlowPoint("[AssetPool]PreloadScene_Queue " + assetKey);

        supplier.PreloadScene(assetKey.Name, assetKey.Type, preloadType, downloadPriority);

        var dictKey = GetAssetKey(assetKey.Name, assetKey.Type);

        if (assetKey.Type == AssetType.MapScene)
        {
            Preload_Queue<GameObject>(new AssetKey(assetKey.Name, AssetType.MapScenePrefab), preloadType, downloadPriority);
        }

        GameFlowAnalyser.RegisterEndFlowPoint("[AssetPool]PreloadScene_Queue " + assetKey, true);
    }

    /// <summary>
    /// For a map scene, first waits for the same-named map prefab to be cached and records it as
    /// the prefab UnloadUnusedAssets keeps; then for any scene, waits until the scene's bundle file
    /// name is in downloadedBundles.
    /// </summary>
    IEnumerator PreloadScene_Coroutine(AssetKey assetKey, BundlePreloadType preloadType)
    {
        GameFlowAnalyser.RegisterFlowPoint("[AssetPool]PreloadScene_Coroutine " + assetKey);



        var dictKey = GetAssetKey(assetKey.Name, assetKey.Type);

        if (assetKey.Type == AssetType.MapScene)
        {
            yield return StartCoroutine(Preload_Coroutine<GameObject>(new AssetKey(assetKey.Name, AssetType.MapScenePrefab), preloadType));

            lastLoadedMapScenePrefabName = assetKey.Name;

            Debug.Log("Caching map prefab: " + lastLoadedMapScenePrefabName);
        }

        while (downloadedBundles.Contains(AssetBundles.BundleUtilities.GetBundleFileName(assetKey.Name, assetKey.Type))
               == false)
        {
            yield return null;
        }

        GameFlowAnalyser.RegisterEndFlowPoint("[AssetPool]PreloadScene_Coroutine " + assetKey, true);
    }

    private void PreloadCategories_Queue(IEnumerable<AssetType> assetTypes,
        BundlePreloadType preloadType,
        BundleDownloadPriority downloadPriority)
    {
        foreach (var assetType in assetTypes)
        {
            PreloadCategory_Queue(assetType, preloadType, downloadPriority);
        }
    }

    /// <summary>
    /// Categories are awaited one at a time, in the given order.
    /// </summary>
    IEnumerator PreloadCategories_Coroutine(IEnumerable<AssetType> assetTypes,
        BundlePreloadType preloadType,
        Action onAllPreloaded)
    {
        foreach (var assetType in assetTypes)
        {
            yield return StartCoroutine(PreloadCategory_Coroutine(assetType, preloadType));
        }

        if (onAllPreloaded != null)
        {
            onAllPreloaded();
        }
    }

    private void PreloadCategory_Queue(AssetType assetType,
        BundlePreloadType preloadType,
        BundleDownloadPriority downloadPriority)
    {
        supplier.PreloadCategory(assetType, preloadType, downloadPriority);
    }

    /// <summary>
    /// Waits for the group bundle's file name in downloadedBundles. Unless the type is
    /// OnlyDownload, it then waits, asset by asset, for every asset the bundle lists to reach its
    /// cache; this second wait happens only with a BundleSupplier that has a bundle file list.
    /// </summary>
    IEnumerator PreloadCategory_Coroutine(AssetType assetType, BundlePreloadType preloadType)
    {
        string bundleFileName = AssetBundles.BundleUtilities.GetGroupBundleFileName(assetType);
        GameFlowAnalyser.RegisterFlowPoint("[AssetPool]PreloadCategory_Coroutine " + bundleFileName);

        if (downloadedBundles.Contains(bundleFileName) == false)
        {
            while (downloadedBundles.Contains(bundleFileName) == false)
            {
                yield return null;
            }
        }

        if (preloadType != BundlePreloadType.OnlyDownload)
        {
            if (Supplier is BundleSupplier)
            {
                var bundleSupplier = Supplier as BundleSupplier;

                if (bundleSupplier.BundleFileList != null)
                {
                    var bundleFile = bundleSupplier.BundleFileList.GetBundleFile(bundleFileName, true);

                    foreach (var bundleAsset in bundleFile.bundleAssets)
                    {
                        AssetKey dictKey = GetAssetKey(bundleAsset.assetName, bundleAsset.assetType);
                        // The cache to watch follows from each listed asset's AssetType; an asset
                        // whose object type is none of the four cached types is not waited for.
                        var assetObjectType = Asset.GetAssetType(bundleAsset.assetType);

                        if (assetObjectType == typeof(Sprite))
                        {
                            while (spriteAssets.ContainsKey(dictKey) == false)
                            {
                                yield return null;
                            }
                        }
                        else if (assetObjectType == typeof(GameObject))
                        {
                            while (gameObjectAssets.ContainsKey(dictKey) == false)
                            {
                                yield return null;
                            }
                        }
                        else if (assetObjectType == typeof(Texture))
                        {
                            while (textureAssets.ContainsKey(dictKey) == false)
                            {
                                yield return null;
                            }
                        }
                        else if (assetObjectType == typeof(Shader))
                        {
                            while (shaderAssets.ContainsKey(dictKey) == false)
                            {
                                yield return null;
                            }
                        }
                    }
                }
            }
        }

        GameFlowAnalyser.RegisterEndFlowPoint("[AssetPool]PreloadCategory_Coroutine " + bundleFileName, true);
    }

    private void PreloadBatch_Queue(IEnumerable<AssetPreloadData> preloadData,
        BundleDownloadPriority downloadPriority)
    {
        foreach (var item in preloadData)
        {
            PreloadBatch_Queue(item, downloadPriority);
        }
    }

    /// <summary>
    /// Uses the same every-fifth-inline scheme as the list form of Preload_Coroutine, but raises no
    /// per-item event; the log lists every item and the total real time taken.
    /// </summary>
    IEnumerator PreloadBatch_Coroutine(IEnumerable<AssetPreloadData> preloadData,
        Action onAllPreloaded)
    {
        List<Coroutine> coroutinesToWait = new List<Coroutine>();
        float startTime = UnityEngine.Time.realtimeSinceStartup;

        StringBuilder sb = new StringBuilder();

        int counter = 0;

        foreach (var item in preloadData)
        {
            // Category items carry only a type, so the type name stands in when the key's name is
            // empty.
            string itemDescription = item.assetKey.Name.IsNullOrEmpty() ? item.assetKey.Type.ToString() : item.assetKey.Name;
            sb.Append(itemDescription + "; ");

            counter++;

            if (counter % 5 == 0)
            {
                yield return StartCoroutine(PreloadBatch_Coroutine(item));
            }
            else
            {
                coroutinesToWait.Add(StartCoroutine(PreloadBatch_Coroutine(item)));
            }
        }

        Debug.Log("[AssetPool]Waiting for late routines");

        foreach (var coroutine in coroutinesToWait)
        {
            yield return coroutine;
        }

        Debug.Log("[AssetPool]Finished preloading in time: " + (UnityEngine.Time.realtimeSinceStartup - startTime) + " those items: " + sb.ToString());

        if (onAllPreloaded != null)
        {
            onAllPreloaded();
        }
    }

    /// <summary>
    /// GUI and map scenes take the scene path, other single assets are dispatched by the object
    /// type Asset.GetAssetType gives for their AssetType, and a category item queues its key's type
    /// as a category. A single asset whose object type is none of the four is not queued.
    /// </summary>
    private void PreloadBatch_Queue(AssetPreloadData preloadItem, BundleDownloadPriority downloadPriority)
    {
        if (preloadItem.isCategory == false)
        {
            // Each item's own preloadType is used; only the download priority is shared by the
            // whole batch.
            if (preloadItem.assetKey.Type == AssetType.GUIScene || preloadItem.assetKey.Type == AssetType.MapScene)
            {
                PreloadScene_Queue(preloadItem.assetKey, preloadItem.preloadType, downloadPriority);
            }
            else
            {
                var type = Asset.GetAssetType(preloadItem.assetKey.Type);

                if (type == typeof(Sprite))
                {
                    Preload_Queue<Sprite>(preloadItem.assetKey, preloadItem.preloadType, downloadPriority);
                }
                else if (type == typeof(Texture))
                {
                    Preload_Queue<Texture>(preloadItem.assetKey, preloadItem.preloadType, downloadPriority);
                }
                else if (type == typeof(GameObject))
                {
                    Preload_Queue<GameObject>(preloadItem.assetKey, preloadItem.preloadType, downloadPriority);
                }
                else if (type == typeof(Shader))
                {
                    Preload_Queue<Shader>(preloadItem.assetKey, preloadItem.preloadType, downloadPriority);
                }
            }
        }
        else
        {
            PreloadCategory_Queue(preloadItem.assetKey.Type, preloadItem.preloadType, downloadPriority);
        }
    }

    /// <summary>
    /// Mirrors the dispatch of PreloadBatch_Queue, so an item is awaited in the same form in which
    /// it was queued.
    /// </summary>
    IEnumerator PreloadBatch_Coroutine(AssetPreloadData preloadItem)
    {
        float startTime = UnityEngine.Time.realtimeSinceStartup;

        if (preloadItem.isCategory == false)
        {
            if (preloadItem.assetKey.Type == AssetType.GUIScene || preloadItem.assetKey.Type == AssetType.MapScene)
            {
                yield return StartCoroutine(PreloadScene_Coroutine(preloadItem.assetKey, preloadItem.preloadType));
            }
            else
            {
                var type = Asset.GetAssetType(preloadItem.assetKey.Type);

                if (type == typeof(Sprite))
                {
                    yield return StartCoroutine(Preload_Coroutine<Sprite>(preloadItem.assetKey, preloadItem.preloadType));
                }
                else if (type == typeof(Texture))
                {
                    yield return StartCoroutine(Preload_Coroutine<Texture>(preloadItem.assetKey, preloadItem.preloadType));
                }
                else if (type == typeof(GameObject))
                {
                    yield return StartCoroutine(Preload_Coroutine<GameObject>(preloadItem.assetKey, preloadItem.preloadType));
                }
                else if (type == typeof(Shader))
                {
                    yield return StartCoroutine(Preload_Coroutine<Shader>(preloadItem.assetKey, preloadItem.preloadType));
                }
            }
        }
        else
        {
            yield return StartCoroutine(PreloadCategory_Coroutine(preloadItem.assetKey.Type, preloadItem.preloadType));
        }

        string itemDescription = preloadItem.assetKey.Name.IsNullOrEmpty() ? preloadItem.assetKey.Type.ToString() : preloadItem.assetKey.Name;
        Debug.Log("[AssetPool] Preload of type " + preloadItem.preloadType + " time for " + itemDescription + ": " + (UnityEngine.Time.realtimeSinceStartup - startTime));
    }
    #endregion Preloading methods


    #region Prefab instances
    /// <summary>
    /// Tops the pool up to minNumber: with 2 pooled and minNumber 5 it makes 3, and with minNumber
    /// 1 it gets Max(0, 1 - 2) = 0 and stops. All instances are made in one frame; GUI ones go
    /// under the pool's transform, and all are stored with size 0.
    /// </summary>
    public IEnumerator PreloadPrefabInstancesMinimum_Coroutine(string name, AssetType type, int minNumber, bool isGUIPrefab = false)
    {
        AssetKey assetKey = GetAssetKey(name, type);

        List<GameObjectAsset> resList;

        if (prefabInstances.TryGetValue(assetKey, out resList) == false)
        {
            resList = new List<GameObjectAsset>();
            // The list is stored before any instance is made, so even a call that creates nothing
            // leaves an empty pool for the key.
            prefabInstances[assetKey] = resList;
        }

        int instancesNum = Mathf.Max(0, minNumber - resList.Count);

        if (instancesNum == 0) yield break;

        GameObjectAsset[] instances = new GameObjectAsset[instancesNum];

        for (int i = 0; i < instancesNum; i++)
        {
            if (isGUIPrefab)
            {
                instances[i] = new GameObjectAsset(
                    CreatePrefabInstanceForGUI(name, type, Vector3.zero, Quaternion.identity, instance.Trans), GetTimestamp(), 0);
            }
            else
            {
                instances[i] = new GameObjectAsset(
                    CreatePrefabInstance(name, type, Vector3.zero, Quaternion.identity), GetTimestamp(), 0);
            }
        }

        resList.AddRange(instances);
    }

    /// <summary>
    /// Same top-up as the name-based version, but copies are made from the given prefab rather than
    /// from a cache lookup.
    /// </summary>
    public IEnumerator PreloadPrefabInstancesMinimum_Coroutine(GameObject prefab, AssetType type, int minNumber, bool isGUIPrefab = false)
    {
        var assetKey = GetAssetKey(prefab.name, type);

        // try to add, because maybe this prefab was loaded as a dependency
        AssetPool.TryToAddAsset<GameObject>(prefab.name, type, prefab);

        List<GameObjectAsset> resList;
        if (prefabInstances.TryGetValue(assetKey, out resList) == false)
        {
            resList = new List<GameObjectAsset>();
            prefabInstances[assetKey] = resList;
        }

        int instancesNum = Mathf.Max(0, minNumber - resList.Count);

        if (instancesNum == 0)
            yield break;

        GameObjectAsset[] instances = new GameObjectAsset[instancesNum];
        for (int i = 0; i < instancesNum; i++)
        {
            if (isGUIPrefab)
            {
                instances[i] = new GameObjectAsset(
                    CreatePrefabInstanceForGUI(prefab, type, Vector3.zero, Quaternion.identity, instance.Trans), GetTimestamp(), 0);
            }
            else
            {
                instances[i] = new GameObjectAsset(
                    CreatePrefabInstance(prefab, type, Vector3.zero, Quaternion.identity), GetTimestamp(), 0);
            }
        }
        resList.AddRange(instances);
    }

    /// <summary>
    /// Makes num instances, at most three per frame: with num 7, indexes 0 to 2 run in the first
    /// frame, 3 to 5 in the next and 6 in the third. They join the pool only after all are made, so
    /// LoadPrefabInstance cannot take them while this runs.
    /// </summary>
    public IEnumerator PreloadPrefabInstances_Coroutine(string name, AssetType type, int num, bool isGUIPrefab = false)
    {
        var instances = new GameObjectAsset[num];

        for (int i = 0; i < num; i++)
        {
            if (i > 0 && i % 3 == 0) yield return null;

            if (isGUIPrefab)
            {
                instances[i] = new GameObjectAsset(CreatePrefabInstanceForGUI(name, type, Vector3.zero, Quaternion.identity, instance.Trans), GetTimestamp(), 0);
            }
            else
            {
                instances[i] = new GameObjectAsset(CreatePrefabInstance(name, type, Vector3.zero, Quaternion.identity), GetTimestamp(), 0);
            }


            if (onPrefabInstancePreloaded != null)
                onPrefabInstancePreloaded();
        }

        AssetKey dictKey = GetAssetKey(name, type);

        List<GameObjectAsset> resList;

        if (prefabInstances.TryGetValue(dictKey, out resList) == false)
        {
            resList = new List<GameObjectAsset>();
            prefabInstances[dictKey] = resList;
        }

        resList.AddRange(instances);
    }
    /// <summary>
    /// Loads the prefab through Load, so the cache is tried before the supplier. The copy is
    /// renamed to the asset name, replacing the "(Clone)" suffix Unity adds, and left inactive
    /// until LoadPrefabInstance activates it; with onlyTry set, failures return null without
    /// logging.
    /// </summary>
    private static GameObject CreatePrefabInstance(string name, AssetType type, Vector3 position, Quaternion rotation, bool onlyTry = false)
    {
        try
        {
            GameObject resource = Load<GameObject>(name, type);

            if (resource == null)
            {
                if (!onlyTry)
                    Debug.LogError("Unable to CreatePrefabInstance for : " + name + " of type " + type + " - null resource");

                return null;
            }

            var instanceGO = Instantiate(resource);
            instanceGO.name = name;
            instanceGO.SetActive(false);
            instanceGO.transform.position = position;
            instanceGO.transform.rotation = rotation;
            // SetParent keeps world position by default, so the position and rotation set above
            // survive the reparenting under the pool's transform.
            instanceGO.transform.SetParent(AssetPool.instance.Trans);

            return instanceGO;
        }
        catch (Exception e)
        {
            if (!onlyTry)
                Debug.LogError("Unable to CreatePrefabInstance for : " + name + " of type " + type + "\n" + e);

            return null;
        }
    }

    /// <summary>
    /// Same as the name-based version, but copies the given prefab without looking it up in the
    /// cache.
    /// </summary>
    private static GameObject CreatePrefabInstance(GameObject prefab, AssetType type, Vector3 position, Quaternion rotation, bool onlyTry = false)
    {
        try
        {
            if (prefab == null)
            {
                if (!onlyTry)
                    Debug.LogError("Unable to CreatePrefabInstance for : null prefab of type " + type + " - null resource");

                return null;
            }

            var instanceGO = Instantiate(prefab);
            instanceGO.name = prefab.name;
            instanceGO.SetActive(false);
            instanceGO.transform.position = position;
            instanceGO.transform.rotation = rotation;
            instanceGO.transform.SetParent(AssetPool.instance.Trans);

            return instanceGO;
        }
        catch (Exception e)
        {
            if (!onlyTry)
                Debug.LogError("Unable to CreatePrefabInstance for : " + prefab.name + " of type " + type + "\n" + e);

            return null;
        }
    }

    /// <summary>
    /// Has no onlyTry switch, so every failure is logged; a null prefab from Load makes Instantiate
    /// throw, which is caught here and turned into a null return.
    /// </summary>
    private static GameObject CreatePrefabInstanceForGUI(string name, AssetType type, Vector3 position, Quaternion rotation, Transform parent)
    {
        try
        {
            GameObject resource = Load<GameObject>(name, type);

            var instanceGO = Instantiate(resource);
            instanceGO.name = name;
            instanceGO.SetActive(false);
            RectTransform rt = instanceGO.GetComponent<RectTransform>();
            rt.SetParent(parent);
            rt.anchoredPosition = position;
            rt.localRotation = rotation;
            // Local scale is copied from the prefab after reparenting, because SetParent keeps
            // world scale and would otherwise change it under a scaled parent.
            rt.localScale = resource.transform.localScale;

            return instanceGO;
        }
        catch (Exception e)
        {
            Debug.LogError("Unable to CreatePrefabInstanceForGUI for : " + name + " of type " + type + "\n" + e);

            return null;
        }
    }

    /// <summary>
    /// Copies the given prefab directly, and like the name-based version places it by anchored
    /// position under the parent passed in.
    /// </summary>
    private static GameObject CreatePrefabInstanceForGUI(GameObject prefab, AssetType type, Vector3 position, Quaternion rotation, Transform parent)
    {
        try
        {
            var instanceGO = Instantiate(prefab);
            instanceGO.name = prefab.name;
            instanceGO.SetActive(false);
            RectTransform rt = instanceGO.GetComponent<RectTransform>();
            rt.SetParent(parent);
            rt.anchoredPosition = position;
            rt.localRotation = rotation;
            rt.localScale = prefab.transform.localScale;

            return instanceGO;
        }
        catch (Exception e)
        {
            Debug.LogError("Unable to CreatePrefabInstanceForGUI for : " + prefab.name + " of type " + type + "\n" + e);

            return null;
        }
    }

    /// <summary>
    /// Takes the oldest pooled instance from the front of the list and removes it, so each instance
    /// is handed out once until it is pooled again.
    /// </summary>
    private static GameObject TryToLoadPrefabInstance(string name, AssetType type)
    {
        AssetKey assetKey = GetAssetKey(name, type);

        List<GameObjectAsset> resList = null;

        if (prefabInstances.TryGetValue(assetKey, out resList) == true && resList.Count > 0)
        {
            GameObjectAsset asset = resList[0];
            resList.Remove(asset);

            return asset.GameObject;
        }

        return null;
    }
    #endregion Prefab instances

    #region Memory handling
    /// <summary>
    /// Evicts sprites and game objects oldest-first until the sizes counted reach bytesNeeded or
    /// both lists run out. For example, with bytesNeeded 5 MB, sprites at times 10 (2 MB) and 40 (1
    /// MB) and a prefab at 20 (4 MB), it takes the sprite at 10, then the prefab at 20, and stops
    /// at 6 MB.
    /// </summary>
    public IEnumerator UnloadAssets_Coroutine(long bytesNeeded)
    {
        // Bytes are divided by 1024 for the formatter, so the logged figure is taken to be in KB.
        Debug.Log("[AssetPool] Unloading resources, " + ResourceUtils.FormatSizeString((int)(bytesNeeded / 1024f)) + " needed");

        // Snapshots are sorted by timestamp so the walk below can compare just the front of each
        // list, the oldest entry of each kind.
        List<KeyValuePair<AssetKey, SpriteAsset>> spriteRes = spriteAssets.ToList();
        spriteRes.Sort((first, next) =>
        {
            return first.Value.Timestamp.CompareTo(next.Value.Timestamp);
        });

        List<KeyValuePair<AssetKey, GameObjectAsset>> gameObjectRes = gameObjectAssets.ToList();
        gameObjectRes.Sort((first, next) =>
        {
            return first.Value.Timestamp.CompareTo(next.Value.Timestamp);
        });

        long bytesFreed = 0;

        while (bytesNeeded > bytesFreed)
        {
            // On equal timestamps the strict less-than picks the game object.
            if (spriteRes.Count > 0 && (gameObjectRes.Count == 0 || spriteRes[0].Value.Timestamp < gameObjectRes[0].Value.Timestamp))
            {
                AssetKey key = GetAssetKey(spriteRes[0].Key.Name, spriteRes[0].Key.Type);

                // The recorded size counts toward bytesFreed before Unload runs, and whether or
                // not Unload releases this asset type.
                bytesFreed += spriteRes[0].Value.Size;
                spriteRes.RemoveAt(0);

                Unload<Sprite>(key.Name, key.Type);
            }
            else if (gameObjectRes.Count > 0)
            {
                AssetKey dictKey = GetAssetKey(gameObjectRes[0].Key.Name, gameObjectRes[0].Key.Type);

                bytesFreed += gameObjectRes[0].Value.Size;
                gameObjectRes.RemoveAt(0);

                // Pooled copies are destroyed first, and the frame-end wait lets those deferred
                // destroys happen before the prefab itself is unloaded.
                UnloadPrefabInstances(dictKey.Name, dictKey.Type);
                yield return new WaitForEndOfFrame();

                Unload<GameObject>(dictKey.Name, dictKey.Type);
            }
            else
            {
                break;
            }
        }

        spriteRes.Clear();
        gameObjectRes.Clear();

        Debug.Log("[AssetPool] Current free RAM with cache: " + GetFreeMemory());
    }
    #endregion Memory handling

    #region Helper methods

    /// <summary>
    /// Every cache hit in TryToLoadAsset passes through here, and the object is returned unchanged.
    /// </summary>
    private static object NotifyAndReturn(string name, object o)
    {
        return o;
    }

    #endregion
}

/// <summary>
/// Supply type of the asset pool:
/// - Bundles help you to download asset bundles which comprise of multiple assets from a server
/// - Resources loads the assets from the resources folder of the game
/// </summary>
public enum AssetSupplyType
{
    /// <summary>
    /// Start adds a BundleSupplier component and makes it the pool's supplier.
    /// </summary>
    Bundles,
    /// <summary>
    /// Start reuses the ResourceSupplier it always creates as the pool's supplier; DEMO builds
    /// switch to this value in Start.
    /// </summary>
    Resources
}
