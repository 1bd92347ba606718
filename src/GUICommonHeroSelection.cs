/*
 * View model for choosing a hero. Each setter notifies bindings by property name. It listens to a
 * HeroGroup's choice events to show the front hero's localised description, and it sends
 * confirmation to the hall's hero group.
 */
using Foundation;
using UnityEngine;
using UnityEngine.Events;

public class GUICommonHeroSelection : GUIViewModel
{
    #region DataModelParams

    //FIELDS
    private bool isZoomedIn;
    private bool displayTopText;
    private string frontHeroDescription;

    //PROPERTIES
    public bool IsZoomedIn
    {
        get { return isZoomedIn; }
        set
        {
            isZoomedIn = value;
            NotifyProperty("IsZoomedIn", IsZoomedIn);
        }
    }

    public bool DisplayTopText
    {
        get { return displayTopText; }
        set
        {
            displayTopText = value;
            NotifyProperty("DisplayTopText", DisplayTopText);
        }
    }

    public string FrontHeroDescription
    {
        get { return frontHeroDescription; }
        set
        {
            frontHeroDescription = value;
            NotifyProperty("FrontHeroDescription", FrontHeroDescription);
        }
    }

    #endregion

    private HeroGroup currentHeroGroup;
    private bool isBlockingInput;
    public bool IsBlockingInput
    {
        get
        {
            return isBlockingInput;
        }
        set
        {
            isBlockingInput = value;
            NotifyProperty("IsBlockingInput", IsBlockingInput);
        }
    }

    void Start()
    {
        // The view starts hidden and zoomed in.
        Hide();
        IsZoomedIn = true;
    }

    /// <summary>
    /// The handler is always removed first, so registering twice never adds a second subscription.
    /// Passing false detaches the group. A null group is ignored and leaves currentHeroGroup as it
    /// was.
    /// </summary>
    public void RegisterEvents(HeroGroup herogroup, bool register)
    {
        if (herogroup == null)
        {
            return;
        }
        currentHeroGroup = null;
        herogroup.onHeroChoiceChanged -= OnHeroChoiceChanged;
        if (register)
        {
            currentHeroGroup = herogroup;
            herogroup.onHeroChoiceChanged += OnHeroChoiceChanged;            
        }
    }

    void OnHeroChoiceChanged(string heroCodeName)
    {
        // The second argument is a message that names the hero code name.
        FrontHeroDescription = LocalizationService.Instance.Get(Card.AnyToDescriptionLocalizationKey(heroCodeName), "description not found for "+heroCodeName);
    }

    public void OnConfirmButtonClicked()
    {
        // Confirmation goes through the hall's hero group, not currentHeroGroup.
        DestroyableSingleton<ChestAndHeroHall>.instance.heroGroup.ConfirmBackend();
    }
}
