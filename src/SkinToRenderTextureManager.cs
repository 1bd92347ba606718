
/*
 * Renders a single skin prefab into a RenderTexture for profile display. Callers ask by prefab
 * name or by Skin value, and the matching config entry drives an asset preload, a camera placement
 * and a fresh texture. A coroutine then instantiates the prefab under skinPosition. Only one skin
 * instance and one texture are kept, because each request destroys the previous instance and
 * releases the previous texture.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;



/// <summary>
/// Manager for displaying skin on the users profile
/// </summary>
[ExecuteInEditMode]
public class SkinToRenderTextureManager : PersistentSingleton<SkinToRenderTextureManager> {



    public Transform skinPosition;

    private EntitySkin entitySkin;

    public Camera skinCamera;
    public enum Skin
    {
        Default,
        DragonEgg,
        RedDragonYoung,
        RedDragonTeen,
        RedDragonAdult,
        YellowDragonYoung,
        YellowDragonTeen,
        YellowDragonAdult,
        BlackDragonYoung,
        BlackDragonTeen,
        BlackDragonAdult
    }

    public enum CameraType
    {
        NotSet,
        Front,
        Isometric
    }

    /// <summary>
    /// Each value is the pixel width and height of the square texture; for example, Medium gives
    /// 256x256.
    /// </summary>
    public enum TextureSize
    {
        NotSet = 0,
        Tiny = 64,
        Small = 128,
        Medium = 256,
        Big = 512,
        Huge = 1024
    }

    [SerializeField][HideInInspector]
    private List<SkinToRenderTextureInfo> skinToRenderTextureInfos;
    public List<SkinToRenderTextureInfo> SkinToRenderTextureInfos
	{
        get 
		{
            return skinToRenderTextureInfos;
        }
    }

    private RenderTexture renderTexture;
    private bool isWaitingForPreload = false;
    private string currentlyPreloadingSkinName;
    private IEnumerator waitingForPreloadCoroutine;

    /// <summary>
    /// Gets a skin render texture from config by its prefab name.
    /// </summary>
    /// <returns>The render texture by skin code name.</returns>
    /// <param name="skinCodeName">Skin code name.</param>
    /// <param name="textureSize">Texture size.</param>
    public RenderTexture GetRenderTextureBySkinCodeName(string skinCodeName, TextureSize textureSize)
    {
        // List.Find returns null when no entry matches, and GetRenderTexture logs that case while
        // still returning a texture.
        SkinToRenderTextureInfo skinToRenderTextureInfo = skinToRenderTextureInfos.Find(i => i.prefabName == skinCodeName);
        return GetRenderTexture(skinToRenderTextureInfo, textureSize);
    }

    /// <summary>
    /// Gets a skin render texture from config by its skin enum.
    /// </summary>
    /// <returns>The render texture by skin.</returns>
    /// <param name="skin">Skin.</param>
    /// <param name="textureSize">Texture size.</param>
    public RenderTexture GetRenderTextureBySkinEnum(Skin skin, TextureSize textureSize)
    {
        SkinToRenderTextureInfo skinToRenderTextureInfo = skinToRenderTextureInfos.Find(i => i.skin == skin);
        return GetRenderTexture(skinToRenderTextureInfo, textureSize);
    }

    /// <summary>
    /// Each call releases the texture handed out by the previous call, so only the most recently
    /// returned texture stays valid.
    /// </summary>
    private RenderTexture GetRenderTexture(SkinToRenderTextureInfo info, TextureSize textureSize)
    {
        if (entitySkin != null)
        {
            GameObject.Destroy(entitySkin.Trans.gameObject);
        }

        if (renderTexture != null)
        {
            renderTexture.Release();
            renderTexture = null;
        }

        // The 24 is the depth buffer bit count.
        renderTexture = new RenderTexture((int)textureSize, (int)textureSize, 24);

        if (info == null)
        {
            Debug.LogError("There is no skinToRenderTextureInfo in skinTorenderTextureInfos in SkinToRenderTextureManager");
        }
        else
        {
            // Records the latest request so that a preload finishing for an earlier, superseded
            // skin does not start its instantiation.
            currentlyPreloadingSkinName = info.prefabName;
            AssetPool.Preload<GameObject>(
                new AssetKey[] { new AssetKey(info.prefabName, AssetType.SkinPrefab) }, 
                () => 
                {
                    if (info.prefabName == currentlyPreloadingSkinName)
                        StartCoroutine(WaitForSkinToBePreloaded(info.prefabName));
                },
                BundlePreloadType.DownloadAndPreload,
                BundleDownloadPriority.High
            );

            // The camera is moved immediately, before the prefab has loaded, to the entry's local
            // position and Euler angles.
            skinCamera.transform.localPosition = info.cameraPosition;
            skinCamera.transform.localRotation = Quaternion.Euler(info.cameraRotation);
        }

        // The texture is assigned even when no entry was found, so the caller still gets a texture
        // showing whatever the camera sees.
        skinCamera.targetTexture = renderTexture;

        return this.renderTexture;
    }

    private IEnumerator WaitForSkinToBePreloaded(string skinName)
    {
        // Waits one frame after the preload callback before instantiating.
        yield return null;
        GameObject entitySkinGO = AssetPool.LoadPrefabInstance(
            skinName, 
            AssetType.SkinPrefab, 
            skinPosition.position, 
            skinPosition.rotation, 
            false
        );
        if (entitySkinGO != null)
        {
            // Destroys any instance created since the request began, so only one skin remains
            // under skinPosition.
            if (entitySkin != null)
            {
                GameObject.Destroy(entitySkin.Trans.gameObject);
            }

            entitySkin = entitySkinGO.GetComponent<EntitySkin>();
            // The animator is disabled so the model is not animated.
            entitySkin.animSettings.animator.enabled = false;
            entitySkin.transform.SetParent(skinPosition);
            // The instance is parented to skinPosition and its local transform is reset, so it
            // sits exactly at that anchor.
            entitySkin.transform.ResetLocals();
        }
    }

    internal void AddElement()
    {
        // Creates the list lazily so an entry can be appended while the serialized list is still
        // null.
        if (skinToRenderTextureInfos == null)
        {
            skinToRenderTextureInfos = new List<SkinToRenderTextureInfo>();
        }
        skinToRenderTextureInfos.Add(new SkinToRenderTextureInfo());
    }

    private string[] entitiesNames = { "Dragon_Egg", "DragonRed_Young", "DragonRed_Teen", "DragonRed_Adult" };
}
