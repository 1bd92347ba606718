/*
 * Popup comparing the player's current main base level with the next one. It reads the
 * PlayerLevels table to show both base icons, a required-level label and two progress values on
 * this image's own material, and one panel per building unlock with its count and its increase at
 * the next base level. Show rebuilds only when the cached main base level differs from the one for
 * the player's current level. ShowLastLevelChange always rebuilds for the previous player level in
 * a smaller window, then resets the cache so the next Show rebuilds again. Building panels are
 * collected once in Awake.
 */
using Core;
using Core.InitData;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UIPro;
using Foundation;

public class GUIBuildBaseInfoWindow : GUIBasePopupWindow
{
    public RectTransform contentPanel;
    public ProImage baseSizeImage;
    public Transform statsContainer;

    /// <summary>
    /// Indexed by unlock position in Initialize, so there must be at least as many panels as
    /// entries in the current level's unlock list.
    /// </summary>
    private GUIBuildBaseInfoWindowBuildingPanel[] buildingsPanels;

    private bool isNextLevelAvailable;
    private Sprite currentLevelBaseSprite;
    private Sprite nextLevelBaseSprite;
    private string requiredPlayerLevelLabel;
    private bool isShowingLastLevelUpChange;
    private Vector2 windowSize;

    /// <summary>
    /// Main base level the view was last built for; -1 forces a rebuild on the next Show.
    /// </summary>
    private int initializedBaseLevel = -1;

    private Vector2 normalWindowSize = new Vector2(1400, 900);

    private Vector2 lastLevelChangeWindowSize = new Vector2(900, 540);
    #region ViewModelProperties

    public bool IsNextLevelAvailable
    {
        get {return isNextLevelAvailable; }
        set
        {
            isNextLevelAvailable = value;
            NotifyProperty("IsNextLevelAvailable", IsNextLevelAvailable);
        }
    }

    public Sprite CurrentLevelBaseSprite
    {
        get {return currentLevelBaseSprite; }
        set
        {
            currentLevelBaseSprite = value;
            NotifyProperty("CurrentLevelBaseSprite", CurrentLevelBaseSprite);
        }
    }

    public Sprite NextLevelBaseSprite
    {
        get {return nextLevelBaseSprite; }
        set
        {
            nextLevelBaseSprite = value;
            NotifyProperty("NextLevelBaseSprite", NextLevelBaseSprite);
        }
    }

    public string RequiredPlayerLevelLabel
    {
        get {return requiredPlayerLevelLabel; }
        set
        {
            requiredPlayerLevelLabel = value;
            NotifyProperty("RequiredPlayerLevelLabel", RequiredPlayerLevelLabel);
        }
    }

    public bool IsShowingLastLevelUpChange
    {
        get { return isShowingLastLevelUpChange; }
        set
        {
            isShowingLastLevelUpChange = value;
            NotifyProperty("IsShowingLastLevelUpChange", IsShowingLastLevelUpChange);
        }
    }

    public Vector2 WindowSize
    {
        get { return windowSize; }
        set
        {
            windowSize = value;
            NotifyProperty("WindowSize", WindowSize);
        }
    }

    #endregion

    public override void Show()
    {
        base.Show();
        IsShowingLastLevelUpChange = false;
        // PlayerLevels is indexed from 0 while Level starts at 1, hence Level - 1.
        if (initializedBaseLevel != PersistentSingleton<InitDataManager>.instance.PlayerLevels[User.LocalUser.Level - 1].mainBaseLevel)
            Initialize();
    }

    public void ShowLastLevelChange()
    {
        base.Show();
        IsShowingLastLevelUpChange = true;
        Initialize();
        // Reset after the rebuild because this view shows the previous level, not the current one.
        initializedBaseLevel = -1;
    }

    protected override void Awake()
    {
        base.Awake();
        buildingsPanels = statsContainer.GetComponentsInChildren<GUIBuildBaseInfoWindowBuildingPanel>();

        if (baseSizeImage != null && baseSizeImage.material != null)
        {
            // Copies the material so the SetFloat calls in Initialize change only this image and
            // not every image sharing the material.
            baseSizeImage.material = new Material(baseSizeImage.material);
        }
    }

    private void Initialize()
    {
        WindowSize = isShowingLastLevelUpChange ? lastLevelChangeWindowSize : normalWindowSize;
        // In last-level-change mode the previous level is shown, e.g. Level 5 reads
        // PlayerLevels[3] instead of PlayerLevels[4].
        int playerLevel = isShowingLastLevelUpChange ? User.LocalUser.Level -1 : User.LocalUser.Level;
        var currentLevelUnlocks = PersistentSingleton<InitDataManager>.instance.PlayerLevels[playerLevel - 1].buildingUnlocks;
        var nextLevelUnlocks = default(System.Collections.Generic.List<PlayerLevelConfig.BuildingUnlock>);
        int currentMainBaseLevel = PersistentSingleton<InitDataManager>.instance.PlayerLevels[playerLevel - 1].mainBaseLevel;
        
        CurrentLevelBaseSprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("IconBase" + currentMainBaseLevel);

        // i starts at the entry right after playerLevel's own and moves forward to the first level
        // with a different main base level, or ends at Count. Example: playerLevel 3 with main
        // base 2, where entries 3 and 4 hold 2 and 3, stops at i = 4, and the label shows level 5.
        int i = playerLevel;

        for (; i < PersistentSingleton<InitDataManager>.instance.PlayerLevels.Count; i++)
        {
			if (PersistentSingleton<InitDataManager>.instance.PlayerLevels[i].mainBaseLevel != currentMainBaseLevel)
			{
				nextLevelUnlocks = PersistentSingleton<InitDataManager>.instance.PlayerLevels[i].buildingUnlocks;
				RequiredPlayerLevelLabel = string.Format(LocalizationService.Instance.Get("BASE_INFO_REQUIRED_LEVEL"), (i + 1));
				// The next icon name uses currentMainBaseLevel + 1, not the value stored at
				// PlayerLevels[i].
				NextLevelBaseSprite = Singleton<GUIBuild>.instance.AssetList.GetSprite("IconBase" + (currentMainBaseLevel + 1));
				break;
			}
        }

        baseSizeImage.material.SetFloat("_Progress1",
            PersistentSingleton<InitDataManager>.instance.PlayerLevels[playerLevel - 1].buildLimitLengthFactor);

		// When no higher main base level exists, i equals Count and the second progress value is
		// 1.
		baseSizeImage.material.SetFloat("_Progress2",
			i < PersistentSingleton<InitDataManager>.instance.PlayerLevels.Count ?
				PersistentSingleton<InitDataManager>.instance.PlayerLevels[i].buildLimitLengthFactor : 1);

        // nextLevelUnlocks stays null when the scan found nothing.
        IsNextLevelAvailable = nextLevelUnlocks != null;

        // Panels are rebuilt only in normal mode; the last-level-change view shows just the icons
        // and the size progress.
        if (!isShowingLastLevelUpChange)
        {
            for (i = 0; i < currentLevelUnlocks.Count; i++)
            {
                // Unit data is looked up under the package name with "_c" appended.
                var buildingData = PersistentSingleton<InitDataManager>.instance.GetUnitData(currentLevelUnlocks[i].packageName + "_c", true);

                if (buildingData == null)
                {
                    Debug.LogError("BuildingData for: " + currentLevelUnlocks[i].packageName + " is null!", this);
                    continue;
                }

                // Base-category entries are skipped without touching their panel's active state.
                if (buildingData.entityCategories.Contains(Core.Enums.EntityCategory.Base))
                    continue;

                buildingsPanels[i].gameObject.SetActive(true);

                // The third argument is the extra count at the next base level, found by package
                // name (LINQ First throws if the name is absent). The last flag is false for every
                // fifth panel: i = 4 gives (4 + 1) % 5 == 0.
                buildingsPanels[i].Initialize(buildingData, currentLevelUnlocks[i].count,
                    nextLevelUnlocks != null
                        ? nextLevelUnlocks.First(
                            building => building.packageName == currentLevelUnlocks[i].packageName).count -
                          currentLevelUnlocks[i].count
                        : 0, (i + 1) % 5 != 0 && i < currentLevelUnlocks.Count);
            }

            // Any panels past the unlock count are hidden; i carries on from where the loop ended.
            while (i < buildingsPanels.Length)
            {
                buildingsPanels[i].gameObject.SetActive(false);
                i++;
            }
        }

        initializedBaseLevel = PersistentSingleton<InitDataManager>.instance.PlayerLevels[playerLevel - 1].mainBaseLevel;
    }

    /// <summary>
    /// Compares the two lists entry by entry on package name and count, over the length of the
    /// first list.
    /// </summary>
    private bool AreBuildgsUnlocksSame(System.Collections.Generic.List<PlayerLevelConfig.BuildingUnlock> first, System.Collections.Generic.List<PlayerLevelConfig.BuildingUnlock> second)
    {
        for (int i = 0; i < first.Count; i++)
        {
            if (second[i] == null)
                return false;

            if (first[i].packageName != second[i].packageName || first[i].count != second[i].count)
                return false;
        }

        return true;
    }
}
