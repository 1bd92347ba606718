/*
 * Keeps the current interface view, formats text with rarity font materials, and decides when to
 * show the level-up window, the arena-changed popup and the onboarding (FTUE) triggers. Start
 * waits for each other singleton to exist, subscribes to its events, and OnDestroy unsubscribes
 * them again. Progress flags live in PlayerPrefsManager: the login handler seeds them, and the
 * level, loading, popup and chest-screen handlers read and update them. A level gained outside the
 * main menu is only flagged and persisted, and the window appears at the next loading finish,
 * chest-screen hide or bonus-purchase popup close.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Enums;
using Core.InitData;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Менеджер интерфейса.
/// </summary>
public class GUIManager : PersistentSingleton<GUIManager>
{
    /// <summary>
    /// Ключ-заглушка, возвращаемый для кнопок главного меню.
    /// </summary>
    private const string DEFAULT_DUMMY_KEY = "NOT_AVAILABLE";

    /// <summary>
    /// Ссылка на материал, который необходимо использовать для картинок-спрайтов.
    /// Необходимо использовать механизм rich-text'а & теги sprite material и sprite name.
    /// </summary>
    public Material[] rarityMaterials;

    /// <summary>
    /// Composite format string: {0} is the material name and {1} is the text it wraps.
    /// </summary>
    private const string MATERIAL_FORMAT_TEMPLATE = "<font=\"Groboldov_riffic_eu_ru\" material=\"{0}\">{1}</font>";

    /// <summary>
    /// Indexed by the integer value of Rarity in FormatRarity, so the order must match the enum; a
    /// value of 8 or more throws IndexOutOfRangeException.
    /// </summary>
    private static string[] rarityMaterialsNames = new string[]
    {
        "Groboldov_riffic_eu_ru_rarity_common",
        "Groboldov_riffic_eu_ru_rarity_normal",
        "Groboldov_riffic_eu_ru_rarity_uncommon",
        "Groboldov_riffic_eu_ru_rarity_rare",
        "Groboldov_riffic_eu_ru_rarity_epic",
        "Groboldov_riffic_eu_ru_rarity_legendary",
        "Groboldov_riffic_eu_ru_rarity_mythical",
        "Groboldov_riffic_eu_ru_rarity_ancient"
    };

    /// <summary>
    /// Maps sub-keys to keys and is exposed through LocalizationKeys; it is static, so every
    /// instance shares the same map.
    /// </summary>
    static Dictionary<string, string> _localiztionKeys = new Dictionary<string, string>()
    {
        {"TEST_SUBKEY_1", "TEST_KEY_1"},
        {"TEST_SUBKEY_2", "TEST_KEY_2"},
        {"TEST_SUBKEY_3", "TEST_KEY_3"},
        {"TEST_SUBKEY_4", "TEST_KEY_4"},
        {"TEST_SUBKEY_5", "TEST_KEY_5"},
        {"TEST_SUBKEY_6", "TEST_KEY_6"},
    };

    /// <summary>
    /// Делегат изменения текущего вида интерфейса.
    /// 1 - Предыдущий.
    /// 2 - Текущий.
    /// </summary>
    public event Action<GUIViewType, GUIViewType> onViewChanged;

    /// <summary>
    /// Ключи для внутренней локализации. В основном нужен для определения массива ключей, которые нужно отдельно
    /// экспортировать из таблиц локализации, для использования внутри проекта.
    /// </summary>
    public Dictionary<string, string> LocalizationKeys
    {
        get { return _localiztionKeys; }
    }

    private GUIViewType _currentView;

    /// <summary>
    /// Получает и устанавливает текущий вид интерфейса.
    /// </summary>
    public GUIViewType CurrentView
    {
        get { return _currentView; }
        set
        {
            // The setter never accepts None or the current value, so the event fires only on a
            // real change; SetIdleView is the only path to None.
            if (_currentView != value && value != GUIViewType.None)
            {
                // Captured before the assignment so handlers receive (previous, new), for example
                // (MainMenu, Shop).
                GUIViewType previousViewType = _currentView;

                _currentView = value;

                if (onViewChanged != null)
                    onViewChanged(previousViewType, _currentView);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // The context panel presets are initialised during Awake, before any Start method runs.
        GUIContextPanelPresetsSet<GUIContextPanelPresetBase>.Instance.Init();

        // Subscribed in Awake rather than in Start, so onboarding completions are caught even
        // while Start is still waiting on other singletons.
        FTUEEvent.onEventFinished += OnFTUEEventFinished;
    }

    IEnumerator Start()
    {
        // Each wait yields one frame per loop until that singleton exists, so the subscriptions
        // below never touch a null instance.
        while (LoadingScreen.instance == null)
        {
            yield return null;
        }

        LoadingScreen.instance.onLoadingFinished += OnLoadingFinished;
        PersistentSingleton<ShopManager>.instance.onStartPromotionResponseReceived += OnStartPromotionResponseReceived;
        PersistentSingleton<PopupManager>.instance.onLastPopupHide += OnLastPopupHide;

        while (DestroyableSingleton<ChestAndHeroHall>.instance == null)
        {
            yield return null;
        }

        DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.onHide += OnHideChestScreen;

        // Ждем логина
        while (BackendServices.instance == null ||
               PlayerPrefsManager.IsServerCodeReady == false)
        {
            yield return null;
        }

        // If login already happened before this point, onLoginSuccess will not fire again, so the
        // handler is called directly instead of being subscribed.
        if (BackendServices.instance.IsLoggedIn)
        {
            OnLoginSuccessHandler();
        }
        else
        {
            BackendServices.instance.onLoginSuccess += OnLoginSuccessHandler;
        }

        // Ждем maingui
        while (PopupManager.instance == null ||
               PlayerPrefsManager.IsServerCodeReady == false)
        {
            yield return null;
        }

        // After the login wait, the loop above only passes once PopupManager exists, and only then
        // is this handler attached.
        PopupManager.instance.onPopupHide += OnPopupHideHandler;

        GlobalResponse.onUserLevelChange += OnUserLevelChange;
    }

    /// <summary>
    /// Detaches every handler that Awake and Start attached; the null checks cover singletons
    /// already destroyed or never reached because Start was still waiting.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        FTUEEvent.onEventFinished -= OnFTUEEventFinished;

        if (LoadingScreen.instance != null)
            LoadingScreen.instance.onLoadingFinished -= OnLoadingFinished;

        if (PopupManager.instance != null)
            PopupManager.instance.onLastPopupHide -= OnLastPopupHide;

        if (ShopManager.instance != null)
            ShopManager.instance.onStartPromotionResponseReceived -= OnStartPromotionResponseReceived;

        if (DestroyableSingleton<ChestAndHeroHall>.instance != null)
            DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.onHide -= OnHideChestScreen;

        if (PopupManager.instance != null)
            PopupManager.instance.onPopupHide -= OnPopupHideHandler;

        if (BackendServices.instance != null)
            BackendServices.instance.onLoginSuccess -= OnLoginSuccessHandler;

        GlobalResponse.onUserLevelChange -= OnUserLevelChange;
    }

    /// <summary>
    /// Установка состояния "жди события что-то делать".
    /// </summary>
    public void SetIdleView()
    {
        // The only way to move to None, because the CurrentView setter rejects it; the event then
        // fires with None as the new view.
        if (_currentView != GUIViewType.None)
        {
            GUIViewType previousViewType = _currentView;

            _currentView = GUIViewType.None;

            if (onViewChanged != null)
                onViewChanged(previousViewType, _currentView);
        }
    }

    /// <summary>
    /// Обработчик для кнопок главного меню.
    /// Всегда возвращает ключ NOT_AVAILABLE.
    /// </summary>
    /// <param name="buttonName">Имя кнопки, создающей эффект нажатия.</param>
    /// <returns>Ключ для получения перевода.</returns>
    public string GetDummyClickKey(string buttonName)
    {
        return DEFAULT_DUMMY_KEY;
    }

    private void OnLoginSuccessHandler()
    {
        // что лежит в PlayerPrefs, текущие значения с сервера
        int maxBaseLevel =
            InitDataManager.instance.PlayerLevels[User.LocalUser.Level - 1].mainBaseLevel;
        string currentArenaCodeName = User.LocalUser.GetCurrentArena().arenaCodeName;
        string currentMapRegionName = User.LocalUser.GetCurrentArena().mapRegionName;

        // Each key is written only when it is missing, so values kept from an earlier session
        // survive a new login, and the arena check in OnLoadingFinished can detect a change.
        if (PlayerPrefsManager.HasKey("currentArenaCodeName") == false)
            PlayerPrefsManager.SetString("currentArenaCodeName", currentArenaCodeName);

        if (PlayerPrefsManager.HasKey("currentBaseLevel") == false)
            PlayerPrefsManager.SetInt("currentBaseLevel", maxBaseLevel);

        if (PlayerPrefsManager.HasKey("showLevelUpWindow") == false)
            PlayerPrefsManager.SetInt("showLevelUpWindow", 0);

        PlayerPrefsManager.Save();
    }

    /// <summary>
    /// overWindow is passed into the data model; the visibility check stops a second Show while the
    /// window is already open.
    /// </summary>
    private void ShowLevelUpWindow(bool overWindow)
    {
        if ((Singleton<GUIBuild>.instance != null) && (!Singleton<GUIBuild>.instance.levelUpWindow.IsVisible))
        {
            GUIBuildLevelUpWindowDataModel dataModel = new GUIBuildLevelUpWindowDataModel(overWindow);

            // Init, Prepare and Show are called in that order on every display.
            Singleton<GUIBuild>.instance.levelUpWindow.Init(null);
            Singleton<GUIBuild>.instance.levelUpWindow.Prepare(dataModel);
            Singleton<GUIBuild>.instance.levelUpWindow.Show();
        }
    }

    private void OnUserLevelChange(int newLevel, int oldLevel)
    {
        // Если хоть небольшой левелап случился, то выставлям флаг, что нужно объявить игроку об этом
        if (newLevel > oldLevel)
        {
            // The flag is persisted at once, so a level gained now still shows the window after a
            // restart if it is not shown in this session.
            PlayerPrefsManager.SetInt("showLevelUpWindow", 1);
            PlayerPrefsManager.Save();
        }

        // Если левелап был не при старте, а в течение сессии - когда игрок на главной, то показываем окно лвл апа
        if (Singleton<GUIBuild>.instance != null &&
            Singleton<GUIBuild>.instance.MainMenuController.CurrentType == (int)GUIBuildViewModelType.MainMenu &&
            PlayerPrefsManager.HasKey("showLevelUpWindow") &&
            PlayerPrefsManager.GetInt("showLevelUpWindow") > 0)
            ShowLevelUpWindow(true);
    }

    private void OnPopupHideHandler(GUIBasePopupWindow popup)
    {
        bool showLevelUpWindow = false;

        if (PlayerPrefsManager.HasKey("showLevelUpWindow"))
            showLevelUpWindow = PlayerPrefsManager.GetInt("showLevelUpWindow") > 0;

        // Если попап - покупка бонуса, и случился - идем дальше и показываем окно лвл апа
        if (showLevelUpWindow && popup is GUIBuildCardInfoEvolveCompareCardPurchase)
        {
            ShowLevelUpWindow(true);
        }

        // Closing the level-up window itself is what lets the first-level-up onboarding event run,
        // once the FTUE manager exists and is initialised.
        if (FTUEEventsManager.instance && FTUEEventsManager.instance.IsInit && popup is GUIBuildLevelUpWindow)
        {
            FTUEEventFirstLevelUp.TryTrigger();
        }
    }

    /// <summary>
    /// Runs when the loading screen finishes: it shows any pending level-up window, then checks for
    /// an arena change, then tries the onboarding triggers.
    /// </summary>
    private void OnLoadingFinished()
    {
        NotificationManager.instance.TryTriggerRegister();

        if (Singleton<GUIBuild>.instance != null)
        {
            if (PlayerPrefsManager.HasKey("showLevelUpWindow") &&
                PlayerPrefsManager.GetInt("showLevelUpWindow") > 0)
                ShowLevelUpWindow(false);

            // Если арена изменилась, показываем попап
            string previousArenaCodeName = string.Empty;
            string currentArenaCodeName = string.Empty;

            // With no stored arena there is nothing to compare against, so no popup appears;
            // OnLoginSuccessHandler normally seeds this key.
            if (PlayerPrefsManager.HasKey("currentArenaCodeName"))
            {
                previousArenaCodeName = PlayerPrefsManager.GetString("currentArenaCodeName");
                currentArenaCodeName = User.LocalUser.GetCurrentArena().arenaCodeName;

                // For example, a stored arena A and a current arena B show the popup with (A, B),
                // store B so it is not shown again, and request the shop item list.
                if (previousArenaCodeName != currentArenaCodeName)
                {
                    GUIBuildArenaChagedPopupDataModel dataModel =
                        new GUIBuildArenaChagedPopupDataModel(previousArenaCodeName, currentArenaCodeName);

                    Singleton<GUIBuild>.instance.arenaChangedWindow.Prepare(dataModel);
                    Singleton<GUIBuild>.instance.arenaChangedWindow.Show();

                    PlayerPrefsManager.SetString("currentArenaCodeName", currentArenaCodeName);
                    PlayerPrefsManager.Save();
                    ShopManager.instance.GetShopItemsList();
                }
            }
        }

        FTUEEventFirstLevelUp.TryTrigger();
        FTUEEventGuardianHatch.TryTrigger();
        FTUEEventChestOpening.TryTrigger();
        FTUEEventPVPUnlockReward.TryTrigger();
    }

    private void OnStartPromotionResponseReceived(bool promotionStarted)
    {
        NotificationManager.instance.TryTriggerRegister();

        // The hatch and chest onboarding events are tried only when no promotion started.
        if (promotionStarted == false)
        {
            FTUEEventGuardianHatch.TryTrigger();
            FTUEEventChestOpening.TryTrigger();
        }
    }

    private void OnLastPopupHide(GUIBasePopupWindow popup)
    {
        StartCoroutine(OnLastPopupHideCoroutine());
    }

    private IEnumerator OnLastPopupHideCoroutine()
    {
        // The onboarding triggers are deferred to the end of the frame, after the last popup's
        // hide has finished processing.
        yield return new WaitForEndOfFrame();

        NotificationManager.instance.TryTriggerRegister();

        FTUEEventGuardianHatch.TryTrigger();
        FTUEEventChestOpening.TryTrigger();
    }

    private void OnHideChestScreen()
    {
        if (PlayerPrefsManager.HasKey("showLevelUpWindow") &&
            PlayerPrefsManager.GetInt("showLevelUpWindow") > 0)
            ShowLevelUpWindow(false);

        // The level-up window is shown immediately, while the notification and onboarding triggers
        // wait two frames in the coroutine.
        StartCoroutine(OnHideChestScreenCoroutine());
    }

    IEnumerator OnHideChestScreenCoroutine()
    {
        yield return null;
        yield return null;

        NotificationManager.instance.TryTriggerRegister();

        FTUEEventGuardianHatch.TryTrigger();
        FTUEEventChestOpening.TryTrigger();
    }

    void OnFTUEEventFinished(Core.Enums.FTUEEventType eventType)
    {
        // Only the first-level-up onboarding event is handled; completing it sends the main menu
        // to the daily rewards view.
        if (eventType != Core.Enums.FTUEEventType.FirstLevelUp)
            return;

        if (Singleton<GUIBuild>.instance == null ||
            Singleton<GUIBuild>.instance.MainMenuController == null)
            return;

        Singleton<GUIBuild>.instance.MainMenuController.GoToMenu(GUIBuildViewModelType.DailyRewards);
    }

    public static string FormatRarity(Rarity rarity, string text)
    {
        // For example, with a Rarity value of 3 this returns the template with the fourth name in
        // rarityMaterialsNames as the material and text as the content.
        return string.Format(MATERIAL_FORMAT_TEMPLATE, rarityMaterialsNames[(int)rarity], text);
    }
    
    public static string FormatWithMaterial(string materialName, string text)
    {
        return string.Format(MATERIAL_FORMAT_TEMPLATE, materialName, text);
    }

    public static Material GetRarityMaterial(Rarity rarity)
    {
        // Needs a live instance whose rarityMaterials array has an entry for every Rarity value
        // used.
        return instance.rarityMaterials[(int) rarity];
    }
}
