/*
 * Drives the shop's shopkeeper character: it puts the character camera's render on a UI image,
 * plays animation triggers through an animation helper, and fills a speech bubble with localized
 * lines. Awake caches the helper and hands it callbacks that fire when animations start. Awake
 * also builds the key table that GetRandomLocKey draws from, avoiding repeats until a type's keys
 * run out. Shop entry, purchases reported by the shop manager and popups drive the character while
 * the component is enabled.
 */
using System.Collections;
using Core.Enums;
using Foundation;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

public class GUIBuildShopCharacterController : GUIViewModel
{
    /// <summary>
    /// Awake sets this to the newest instance. OnDestroy clears it only if it still points to the
    /// destroyed one, so destroying an older instance does not wipe a newer reference.
    /// </summary>
    public static GUIBuildShopCharacterController lastInstance;

    public UIPro.ProImage characterImage;
    public Camera shopperCamera;
    public GUIBuildShopWindowShopperSpeechBubbleController speechBubble;
    public Transform shopperChatacterRoot;

    /// <summary>
    /// GenerateLocKeys fills this with five keys per ShopperLocKeyType in enum order, so the keys
    /// of type value t sit in slots t*5 to t*5+4. Any values assigned in the Inspector are replaced
    /// in Awake.
    /// </summary>
    public ShopperLocKeyWithBool[] shopperLocKeys;

    private GUIBuildShopperCharacterAnimHelper shopperAnimHelper;

    /// <summary>
    /// Counts clicks on the character image since the last OnDisable.
    /// </summary>
    private int characterClicksCounter = 0;

    public string ShopkeeperText
    {
        get
        {
            return shopkeeperText;
        }
        set
        {
            shopkeeperText = value;

            NotifyProperty("ShopkeeperText", ShopkeeperText);
        }
    }

    /// <summary>
    /// True only when the bubble is hidden, the popup queue is empty and the card preview window is
    /// not visible.
    /// </summary>
    public bool CanShowSpeechBubble { get => (!speechBubble.IsShown && PopupManager.instance.IsQueueEmpty && !GUIBuild.instance.CardPreviewAndUpgradeWindows.IsVisible); }

    private string shopkeeperText;

    /// <summary>
    /// Block size per key type in shopperLocKeys. GenerateLocKeys and GetRandomLocKey both index
    /// with it, so changing it changes how many localization keys each type needs.
    /// </summary>
    private const int lockKeysAmountPerType = 5;

    /// <summary>
    /// Points the character image at the render texture through a copy of its current material, so
    /// the texture change does not touch the material the image started with. The copy keeps the
    /// old name.
    /// </summary>
    public void SetRenderTexture(RenderTexture rt)
    {
        Assert.IsNotNull(rt, "render texture in GUIBuildShopCharacterController is null!");

        // Create new Material instance for UI image
        Material newMaterialInstance = new Material(characterImage.material);
        newMaterialInstance.SetTexture("_MainTex", rt);
        newMaterialInstance.name = characterImage.material.name;

        characterImage.material = newMaterialInstance;
    }

    public void OnCharacterTextureClicked()
    {
        characterClicksCounter++;

        // The hard-coded line appears only on exactly the 23rd click while the Heroes category is
        // open. Later clicks keep counting but show nothing until OnDisable resets the count.
        if (characterClicksCounter == 23 && GUIBuild.instance.Shop.currentCategory == ShopCategoryType.Heroes)
            speechBubble.Show("Dzień dobry, Zbyszek z promocją! Dzisiaj polecam: twaróg z ketchupem i 10 kilo ryżu!");
    }

    public void AnimationTrigger(string triggerName)
    {
        shopperAnimHelper.AnimationTrigger(triggerName);
    }

    public void OnShopEntered()
    {
        // The Welcome trigger fires before the random case is chosen, so it plays whichever case
        // results, including the error branch.
        AnimationTrigger("Welcome");

        // Random welcome case 
        // Currently only cases for 'Welcome_Long' and 'Welcome_Short' are defined.
        switch (shopperAnimHelper.PlayRandomWelcomeCase())
        {
            case 0:
                // Play shopkeeper speech with randomized welcome message.
                speechBubble.Show(LocalizationService.Instance.Get(GetRandomLocKey(ShopperLocKeyType.Welcome_Long)));
                break;

            case 1:
                // Same message as Case 0, but short.
                speechBubble.Show(LocalizationService.Instance.Get(GetRandomLocKey(ShopperLocKeyType.Welcome_Short)));
                break;

            // Plays when something failed
            default:
                Debug.LogError("Unexpected int in OnShopperEntered switch in GUIBuildShopCharacterController");
                break;
        }
    }

    public void OnMissingResources()
    {
        shopperAnimHelper.AnimationTrigger("Facepalm");
    }

    public void ShowText(string text)
    {
        speechBubble.Show(text);
    }

    protected override void Awake()
    {
        base.Awake();

        // Cache animation helper
        shopperAnimHelper = shopperChatacterRoot.GetComponentInChildren<GUIBuildShopperCharacterAnimHelper>();

        // Prepare animation helper with delegates
        shopperAnimHelper.Initialize(this, OnCheckItOutAnimationStarted, OnContemptAnimationStarted,
            OnInfoAnimationStarted, OnFacepalmAnimationStarted, OnMoneyTributeAnimationStarted, OnNosePickingAnimationStarted);

        lastInstance = this;

        // The material is swapped only when the camera renders into a texture other than the one
        // the image shows, so no extra material copy is made when they already match.
        if (shopperCamera.targetTexture != characterImage.material.GetTexture("_MainTex"))
        {
            SetRenderTexture(shopperCamera.targetTexture);
        }

        // For randomizing LocKeys and picking only of them of the current type
        GenerateLocKeys();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (lastInstance == this)
        {
            lastInstance = null;
        }

        shopperAnimHelper.Clear();
    }

    /// <summary>
    /// Names keys SHOPPER_&lt;TYPE&gt;_&lt;n&gt;, with the enum name upper-cased and n from 0 to 4,
    /// and stores each key's array position as its Index. For example, enum value 1 fills slots 5
    /// to 9. The loop casts its counter back to the enum, so it relies on the values running 0, 1,
    /// 2 in declaration order.
    /// </summary>
    private void GenerateLocKeys()
    {
        int keyTypesAmount = System.Enum.GetNames(typeof(ShopperLocKeyType)).Length;

        shopperLocKeys = new ShopperLocKeyWithBool[keyTypesAmount * lockKeysAmountPerType];

        for (int i = 0; i < keyTypesAmount; i++)
        {
            for (int j = 0; j < lockKeysAmountPerType; j++)
            {
                shopperLocKeys[(i * lockKeysAmountPerType) + j] = new ShopperLocKeyWithBool(string.Format("SHOPPER_{0}_{1}", ((ShopperLocKeyType)i).ToString().ToUpper(), j), (i * lockKeysAmountPerType) + j);
            }
        }
    }

    private void OnEnable()
    {
        // Each subscription is skipped when its singleton does not exist. OnDisable removes the
        // same handlers, so enable cycles do not stack them while the singletons stay the same.
        if (ShopManager.instance != null)
            ShopManager.instance.onShopItemBought += OnItemBought;

        if (GUICommon.instance != null)
            GUICommon.instance.onPopupShow += OnPopupShow;
    }

    private void OnDisable()
    {
        if (ShopManager.instance != null)
            ShopManager.instance.onShopItemBought -= OnItemBought;

        if (GUICommon.instance != null)
            GUICommon.instance.onPopupShow -= OnPopupShow;


        // Resets the click counter so the 23-click check starts over each time the view is
        // re-enabled.
        characterClicksCounter = 0;
    }

    private void OnItemBought(ShopItem shopItem)
    {
        // Runs as a coroutine because the reaction must wait for the chest window and the server
        // reply before congratulating.
        StartCoroutine(OnItemBoughtCoroutine(shopItem));
    }

    private void OnPopupShow(GUIBasePopupWindow popup)
    {
        // Any popup shown through GUICommon hides the bubble at once.
        speechBubble.Hide();
    }

    private IEnumerator OnItemBoughtCoroutine(ShopItem shopItem)
    {
        // One wait object is reused for every 10 ms poll below.
        var wait = new WaitForSeconds(0.01f); // 10ms delay

        // Wait for chest opening
        if (shopItem.ItemType == ShopItemType.Chest)
        {
            // Additional delay for ChestAndHeroHall window to appear
            yield return new WaitForSeconds(1f);

            // Polls until the chest group closes. Without the one-second delay above, this loop
            // could end before the window has appeared.
            while (ChestAndHeroHall.instance.chestGroup.IsVisible)
                yield return wait;
        }

        // Wait for server response
        while (ShopManager.instance.IsWaitingForResponse)
        {
            yield return wait;
        }

        AnimationTrigger("Congratulations");
        speechBubble.Show(LocalizationService.Instance.Get(GetRandomLocKey(ShopperLocKeyType.Congratulations)));
    }

    private void OnFacepalmAnimationStarted()
    {
        speechBubble.Show(LocalizationService.Instance.Get(GetRandomLocKey(ShopperLocKeyType.Facepalm)));
    }

    private void OnCheckItOutAnimationStarted()
    {
    }

    private void OnContemptAnimationStarted()
    {
        speechBubble.Show(LocalizationService.Instance.Get(GetRandomLocKey(ShopperLocKeyType.Contempt)));
    }

    private void OnInfoAnimationStarted()
    {
        speechBubble.Show(LocalizationService.Instance.Get(GetRandomLocKey(ShopperLocKeyType.Info)));
    }

    private void OnMoneyTributeAnimationStarted()
    {
    }

    private void OnNosePickingAnimationStarted()
    {
    }

    /// <summary>
    /// Picks a random key of the given type that has not been used since the last reset, and flags
    /// it used in shopperLocKeys through its Index. For example, with keys 0, 2 and 4 of a type
    /// already used, only 1 or 3 can come back. Once all five are used, that type's slots are
    /// cleared and any of the five may be drawn, including the one just shown.
    /// </summary>
    private string GetRandomLocKey(ShopperLocKeyType lockKeyType)
    {
        var keysWithType = shopperLocKeys.CloneRange((int)lockKeyType * lockKeysAmountPerType, lockKeysAmountPerType);
        var unusedKeys = keysWithType.Where(obj => obj.WasUsed == false).ToArray();

        // If all keys are used we reset used state of all keys from current type
        if (unusedKeys.Length == 0)
        {
            // Reset used flags
            for (int i = (int)lockKeyType * lockKeysAmountPerType; i < ((int)lockKeyType + 1) * lockKeysAmountPerType; i++)
            {
                shopperLocKeys[i].SetUsed(false);
            }

            unusedKeys = keysWithType;
        }

        var keyObj = unusedKeys.Random();

        // Flag picked key as used
        shopperLocKeys[keyObj.Index].SetUsed(true);

        return keyObj.Key;
    }
}
