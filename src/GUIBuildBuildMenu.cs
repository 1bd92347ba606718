/*
 * Build menu view model that fills bound text and flag properties for three states: a
 * congratulations message after an unlock, a warning when requirements are not met, and the normal
 * item view with the build button shown. Texts come from LocalizationService, with keys built from
 * the entity type's name in upper case. ItemData sets the header and container labels and, for the
 * listed building, wall, obstacle and trap types, hides the base info window and enables building.
 * SetBuildButtonActive applies its change only after a short delay through a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UIPro;
using UnityEngine;
using UnityEngine.Events;
using Core.Enums;
using Foundation;

public class GUIBuildBuildMenu : GUIBasePopupWindow
{
    /// <summary>
    /// Backing fields for the bound properties in the ViewModelProperties region.
    /// </summary>
    private bool isCongratulations;
    private string congratsHeaderText;
    private string congratsBuildingNameText;
    private string congratsUnlockText;
    private Sprite congratsBuildingSprite;
    private bool isSpecificInfo;
    private string specificInfoHeaderText;
    private string specificInfoContentText;
    private bool isBuildButtonVisible;
    private string warningUiText;
    private bool isAvailable;
    private string headerText;
    private string itemNameText;
    private string containerBoxWidthTranslation;
    private string containerBoxHeightTranslation;
    private string containerBoxWeightTranslation;
    /// <summary>
    /// Keys come from the type name: EntityType.Trap gives BUILD_MENU_CONGRATS_HEADER_TRAP and
    /// BUILD_MENU_CONGRATS_TRAP, and the second template gets the localized item name as {0}.
    /// IsAvailable and WarningUiText keep their earlier values.
    /// </summary>
    private void Congratulations(string itemName, EntityType type)
    {
        // itemName arrives as a localization key and is replaced by its text before use.
        itemName = LocalizationService.Instance.Get(itemName);
        IsCongratulations = true;
        CongratsHeaderText =
            LocalizationService.Instance.Get("BUILD_MENU_CONGRATS_HEADER_" + (type.ToString()).ToUpper());
        CongratsBuildingNameText = itemName + "!";
        CongratsUnlockText = string.Format(LocalizationService.Instance.Get("BUILD_MENU_CONGRATS_" + (type.ToString()).ToUpper()), itemName);
        IsSpecificInfo = false;
        IsBuildButtonVisible = false;
    }

    /// <summary>
    /// Switches to the specific-info panel, hides and disables the build button, and uses keys such
    /// as BUILD_MENU_RM_DEFENSEBUILDING for DefenseBuilding.
    /// </summary>
    private void RequirementsNotMeet(string itemName, EntityType type)
    {
        itemName = LocalizationService.Instance.Get(itemName);
        IsCongratulations = false;
        IsSpecificInfo = true;
        SpecificInfoHeaderText = itemName;
        SpecificInfoContentText = string.Format(LocalizationService.Instance.Get("BUILD_MENU_RM_" + (type.ToString()).ToUpper()), itemName);
        IsBuildButtonVisible = false;
        IsAvailable = false;
        // The warning line repeats the specific-info content text.
        WarningUiText = SpecificInfoContentText;
    }

    /// <summary>
    /// Only this entry point sets the building sprite; ShowCongratulationsTrap keeps whatever
    /// sprite was set before.
    /// </summary>
    public void ShowCongratulations(string itemName, EntityType type, Sprite spriteReference)
    {
        Congratulations(itemName, type);
        CongratsBuildingSprite = spriteReference;
    }

    /// <summary>
    /// A trap in an obstacle uses the Trap texts, any other trap uses the NeutralTrap texts.
    /// </summary>
    public void ShowCongratulationsTrap(string itemName, bool isTrapInObstacle)
    {
        EntityType type = EntityType.NeutralTrap;
        if (isTrapInObstacle)
            type = EntityType.Trap;
        
        Congratulations(itemName, type);
    }
    
    public void ShowWarning(string itemName, EntityType type)
    {
        RequirementsNotMeet(itemName, type);
    }

    public void ItemData(string itemName, EntityType entityType)
    {
        // The header and three container labels use fixed keys and are refreshed on every call,
        // whatever the entity type.
        HeaderText = LocalizationService.Instance.Get("BUILD_MENU_HEADER");
        // The item name is shown after a "> " prefix.
        ItemNameText = "> " + LocalizationService.Instance.Get(itemName);
        ContainerBoxHeightTranslation = LocalizationService.Instance.Get("BUILD_MENU_CONTAINER_HEIGHT");
        ContainerBoxWidthTranslation = LocalizationService.Instance.Get("BUILD_MENU_CONTAINER_WIDTH");        
        ContainerBoxWeightTranslation = LocalizationService.Instance.Get("BUILD_MENU_CONTAINER_WEIGHT");
        
        // All seven listed types get identical settings; any other type changes only the header
        // and labels set above.
        switch (entityType)
        {
            case EntityType.OffenseBuilding:
                // Each case deactivates the base info window's GameObject, then clears both
                // message panels and the warning and shows an enabled build button.
                Singleton<GUIBuild>.instance.baseInfoWindow.gameObject.SetActive(false);
                IsCongratulations = false;
                IsSpecificInfo = false;
                IsBuildButtonVisible = true;
                WarningUiText = "";
                IsAvailable = true;
                
                break;
            case EntityType.DefenseBuilding:
                Singleton<GUIBuild>.instance.baseInfoWindow.gameObject.SetActive(false);
                IsCongratulations = false;
                IsSpecificInfo = false;
                IsBuildButtonVisible = true;
                WarningUiText = "";
                IsAvailable = true;
                
                break;
            case EntityType.ResourceBuilding:
                Singleton<GUIBuild>.instance.baseInfoWindow.gameObject.SetActive(false);
                IsCongratulations = false;
                IsSpecificInfo = false;
                IsBuildButtonVisible = true;
                WarningUiText = "";
                IsAvailable = true;
              
                break;
            case EntityType.DefenseWall:
                Singleton<GUIBuild>.instance.baseInfoWindow.gameObject.SetActive(false);
                IsCongratulations = false;
                IsSpecificInfo = false;
                IsBuildButtonVisible = true;
                WarningUiText = "";
                IsAvailable = true;
                
                break;
            case EntityType.BaseObstacle:
                Singleton<GUIBuild>.instance.baseInfoWindow.gameObject.SetActive(false);
                IsCongratulations = false;
                IsSpecificInfo = false;
                IsBuildButtonVisible = true;
                WarningUiText = "";
                IsAvailable = true;
                break;
            case EntityType.NeutralTrap:
                Singleton<GUIBuild>.instance.baseInfoWindow.gameObject.SetActive(false);
                IsCongratulations = false;
                IsSpecificInfo = false;
                IsBuildButtonVisible = true;
                WarningUiText = "";
                IsAvailable = true;
                
                break;
            case EntityType.Trap:
                Singleton<GUIBuild>.instance.baseInfoWindow.gameObject.SetActive(false);
                IsCongratulations = false;
                IsSpecificInfo = false;
                IsBuildButtonVisible = true;
                WarningUiText = "";
                IsAvailable = true;
                
                break;
        }
    }

    /// <summary>
    /// The change lands 0.2 seconds later; quick repeated calls each start their own coroutine, and
    /// the last one started is applied last.
    /// </summary>
    public void SetBuildButtonActive(bool active)
    {
       StartCoroutine(DelayedSetButton(active));
    }

    /// <summary>
    /// Visibility and availability both follow active, and any warning text is cleared.
    /// </summary>
    private IEnumerator DelayedSetButton(bool active)
    {
        yield return new WaitForSeconds(0.2f);

        IsBuildButtonVisible = active;

        IsAvailable = active;

        WarningUiText = "";
    }

    #region ViewModelProperties

	/// <summary>
	/// Each setter stores the value and raises NotifyProperty with the name the bindings use.
	/// </summary>
	public bool IsCongratulations{    get    {        return isCongratulations;    }
        set
        {
            isCongratulations = value;
            NotifyProperty("IsCongratulations", IsCongratulations);
        }
    }

	public string CongratsHeaderText{    get    {        return congratsHeaderText;    }
        set
        {
            congratsHeaderText = value;
            NotifyProperty("CongratsHeaderText", CongratsHeaderText);
        }
    }

	public string CongratsBuildingNameText{    get    {        return congratsBuildingNameText;    }
        set
        {
            congratsBuildingNameText = value;
            NotifyProperty("CongratsBuildingNameText", CongratsBuildingNameText);
        }
    }

	public string CongratsUnlockText{    get    {        return congratsUnlockText;    }
        set
        {
            congratsUnlockText = value;
            NotifyProperty("CongratsUnlockText", CongratsUnlockText);
        }
    }

	public Sprite CongratsBuildingSprite{    get    {        return congratsBuildingSprite;    }
        set
        {
            congratsBuildingSprite = value;
            NotifyProperty("CongratsBuildingSprite", CongratsBuildingSprite);
        }
    }

	public bool IsSpecificInfo{    get    {        return isSpecificInfo;    }
        set
        {
            isSpecificInfo = value;
            NotifyProperty("IsSpecificInfo", IsSpecificInfo);
        }
    }

	public string SpecificInfoHeaderText{    get    {        return specificInfoHeaderText;    }
        set
        {
            specificInfoHeaderText = value;
            NotifyProperty("SpecificInfoHeaderText", SpecificInfoHeaderText);
        }
    }

	public string SpecificInfoContentText{    get    {        return specificInfoContentText;    }
        set
        {
            specificInfoContentText = value;
            NotifyProperty("SpecificInfoContentText", SpecificInfoContentText);
        }
    }

	public bool IsBuildButtonVisible{    get    {        return isBuildButtonVisible;    }
        set
        {
            isBuildButtonVisible = value;
            NotifyProperty("IsBuildButtonVisible", IsBuildButtonVisible);
        }
    }

	public string WarningUiText{    get    {        return warningUiText;    }
        set
        {
            warningUiText = value;
            NotifyProperty("WarningUiText", WarningUiText);
        }
    }

	public bool IsAvailable{    get    {        return isAvailable;    }
        set
        {
            isAvailable = value;
            NotifyProperty("IsAvailable", IsAvailable);
        }
    }

	public string HeaderText{    get    {        return headerText;    }
        set
        {
            headerText = value;
            NotifyProperty("HeaderText", HeaderText);
        }
    }

	public string ItemNameText{    get    {        return itemNameText;    }
        set
        {
            itemNameText = value;
            NotifyProperty("ItemNameText", ItemNameText);
        }
    }

	public string ContainerBoxWidthTranslation{    get    {        return containerBoxWidthTranslation;    }
        set
        {
            containerBoxWidthTranslation = value;
            NotifyProperty("ContainerBoxWidthTranslation", ContainerBoxWidthTranslation);
        }
    }

	public string ContainerBoxHeightTranslation{    get    {        return containerBoxHeightTranslation;    }
        set
        {
            containerBoxHeightTranslation = value;
            NotifyProperty("ContainerBoxHeightTranslation", ContainerBoxHeightTranslation);
        }
    }

	public string ContainerBoxWeightTranslation{    get    {        return containerBoxWeightTranslation;    }
        set
        {
            containerBoxWeightTranslation = value;
            NotifyProperty("ContainerBoxWeightTranslation", ContainerBoxWeightTranslation);
        }
    }

    #endregion
}
