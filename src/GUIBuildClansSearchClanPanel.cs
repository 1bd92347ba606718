using TMPro;
using UIPro;
using UnityEngine;
using Core.Enums;
using Foundation;


public class GUIBuildClansSearchClanPanel : GUIBuildClanMenuViewModel
{
    /// <summary>
    /// Step applied per press by OnChangeMinimumTrophies; the value stays within 0 to 10000.
    /// </summary>
    [Tooltip("Value required to change interval units for minimum trophies parameter.")]
    private const int MINIMUM_TROPHIES_DELTA = 100;

    [Tooltip("InputField for clan name.")]
    [SerializeField]
    private TMP_InputField clanName = null;

    [Tooltip("Clan minimum trophies text")]
    [SerializeField]
    private TextMeshProUGUI clanMinimumTrophies = null;

    [Tooltip("Clan list helper component.")]
    [SerializeField]
    private ProListHelper listHelper = null;

    [Tooltip("Information panel mentioning that there are no matching clans.")]
    [SerializeField]
    private GameObject noMatchingClansPanel = null;

    public RectTransform scrollContent = null;

    

    // Clan location type
    private ClanLocationType locationType = ClanLocationType.All;

    // Search clans I can join only
    private bool searchOnlyClansICanJoin = false;

    // Minimum trophies
    private int minimumTrophies = 0;

    // Parent window
    private GUIBuildClanMenu parentWindow = null;

    // Is clan panels filled with initial state.
    private bool clanPanelsFilled = false;

    // List for clan panels using clan helper
    private ProList<GUIBuildClanPanel> clanPanels = null;

    // Current page
    private ClanSearchResultPage currentPage = null;

    #region Bindings

    private string clanLocationTypeText = null;
    public string ClanLocationTypeText
    {
        get { return clanLocationTypeText; }
        set
        {
            clanLocationTypeText = value;
            NotifyProperty("ClanLocationTypeText", ClanLocationTypeText);
        }
    }

    // On Off value
    private bool clansICanJoinToggleValue = false;
    public bool ClansICanJoinToggleValue
    {
        get { return clansICanJoinToggleValue; }
        set
        {
            clansICanJoinToggleValue = value;
            NotifyProperty("ClansICanJoinToggleValue", ClansICanJoinToggleValue);
        }
    }

    // On Off value
    private string clansICanJoinToggleLabelText = null;
    public string ClansICanJoinToggleLabelText
    {
        get { return clansICanJoinToggleLabelText;  }
        set
        {
            clansICanJoinToggleLabelText = value;
            NotifyProperty("ClansICanJoinToggleLabelText", ClansICanJoinToggleLabelText);
        }
    }

    // Index of current page
    private int currentPageIx = 0;
    public int CurrentPageIx
    {
        get
        {
            return currentPageIx;
        }
        set
        {
            currentPageIx = value;
            NotifyProperty("CurrentPageIx", CurrentPageIx);
        }
    }

    // Page buttons panel visibility
    private bool isPageButtonsPanelVisible = false;
    public bool IsPageButtonsPanelVisible
    {
        get { return isPageButtonsPanelVisible; }
        set
        {
            isPageButtonsPanelVisible = value;
            NotifyProperty("IsPageButtonsPanelVisible", IsPageButtonsPanelVisible);
        }
    }

    // Show/Hide previous page button
    private bool isPrevPageButtonVisible = false;
    public bool IsPrevPageButtonVisible
    {
        get { return isPrevPageButtonVisible; }
        set
        {
            isPrevPageButtonVisible = value;
            NotifyProperty("IsPrevPageButtonVisible", IsPrevPageButtonVisible);
        }
    }

    // Show/Hide next page button
    private bool isNextPageButtonVisible = false;
    public bool IsNextPageButtonVisible
    {
        get { return isNextPageButtonVisible; }
        set
        {
            isNextPageButtonVisible = value;
            NotifyProperty("IsNextPageButtonVisible", IsNextPageButtonVisible);
        }
    }
    #endregion


    #region Properties

    public GUIBuildClanMenu ParentWindow { get { return parentWindow; } }

    #endregion

    #region Unity Methods

    private void Start()
    {
        clanPanelsFilled = false;
        noMatchingClansPanel.SetActive(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    #endregion

    #region Event Callbacks

    /// <summary>
    /// Action to be performed when a search button is clicked.
    /// </summary>
    public void OnSearchButtonClick()
    {
        // A null or empty field searches with an empty name; otherwise surrounding spaces are
        // stripped.
        string newClanName = clanName.text.IsNotNullOrEmpty() ? clanName.text.Trim() : string.Empty;

        // If you need to use location just use ClanSearchParametersGUI
        ClanSearchParametersGUI newParameters = new ClanSearchParametersGUI(newClanName, null, minimumTrophies, ClansICanJoinToggleValue);
        // Location is left null for All so the search is not filtered by location.
        if (locationType != ClanLocationType.All)
        {
            newParameters.location = (int)locationType;
        }
        ClanManager.instance.SearchForClan(newParameters, (ClanSearchResultPage newPage) => OnSearchClanSuccess(newPage), 
            (ClanManagerClanSearchFailCallbackType failCallbackType) => OnSearchClanFail(failCallbackType));
    }

    /// <summary>
    /// Action to be performed when a browse location button is clicked.
    /// </summary>
    public void OnBrowseLocationButtonClick()
    {
        parentWindow.ClanLocationSelector.Show((ClanLocationType newLocationType) => OnClanLocationSelected(newLocationType), true);
    }

    /// <summary>
    /// Action to be performed when a minimum trophies values changes.
    /// </summary>
    /// <param name="increment">Value that indicates whether increment or decrement should be performed.</param>
    public void OnChangeMinimumTrophies(int increment)
    {
        int minimumTrophiesValue = 0;

        // If the shown text does not parse, the last stored value is kept and written back,
        // restoring the display.
        if (int.TryParse(clanMinimumTrophies.text, out minimumTrophiesValue))
        {
            if (increment > 0)
            {
                minimumTrophiesValue += MINIMUM_TROPHIES_DELTA;

                // Clamped at 10000, e.g. 9950 plus 100 becomes 10000.
                if (minimumTrophiesValue > ClanManager.MAX_TROPHIES_AMOUNT)
                {
                    minimumTrophiesValue = ClanManager.MAX_TROPHIES_AMOUNT;
                }
            }
            else
            {
                minimumTrophiesValue -= MINIMUM_TROPHIES_DELTA;

                // Clamped at 0, e.g. 50 minus 100 becomes 0.
                if (minimumTrophiesValue < 0)
                {
                    minimumTrophiesValue = 0;
                }
            }
        }
        else
        {
            minimumTrophiesValue = minimumTrophies;
        }

        minimumTrophies = minimumTrophiesValue;

        clanMinimumTrophies.text = minimumTrophiesValue.ToString();
    }

    /// <summary>
    /// Action to be performed when a clans I can join input field is toggled.
    /// </summary>
    public void OnClanICanJoinToggleClick()
    {
        ClansICanJoinToggleValue = !ClansICanJoinToggleValue;

        if (ClansICanJoinToggleValue)
        {
            ClansICanJoinToggleLabelText = LocalizationService.Instance.Get("OTHER_ON");
        }
        else
        {
            ClansICanJoinToggleLabelText = LocalizationService.Instance.Get("OTHER_OFF");
        }
    }

    /// <summary>
    /// Actiont to be performed when a previous page button is clicked.
    /// </summary>
    public void OnPreviousPageButtonClick()
    {
        ClanManager.instance.GetPreviousPageOfCurrentClanSearchResult(
            (ClanSearchResultPage newPage) => OnSearchClanSuccess(newPage), 
            (ClanManagerClanSearchFailCallbackType failCallbackType) => OnSearchClanFail(failCallbackType));
    }

    /// <summary>
    /// Actiont to be performed when a next page button is clicked.
    /// </summary>
    public void OnNextPageButtonClick()
    {
        ClanManager.instance.GetNextPageOfCurrentClanSearchResult(
            (ClanSearchResultPage newPage) => OnSearchClanSuccess(newPage, currentPage),
            (ClanManagerClanSearchFailCallbackType failCallbackType) => OnSearchClanFail(failCallbackType));
    }

    #endregion

    #region GUI Dispatch

    /// <summary>
    /// Initializes current view model by given parent controller.
    /// </summary>
    /// <param name="parentWindow">Parent controller.</param>
    public void Init(GUIBuildClanMenu parentWindow)
    {
        this.parentWindow = parentWindow;
    }

    /// <summary>
    /// Initializes current view model by setting up its components parameters.
    /// </summary>
    /// <param name="parent">Parent GUIViewModel object parent.</param>
    public override void Init(GUIViewModel parent)
    {
        base.Init(parent);

        // Requires the parent to be a GUIBuildClanMenu; any other parent throws an invalid cast.
        parentWindow = (GUIBuildClanMenu)parent;

        // Clan list
        clanPanels = new ProList<GUIBuildClanPanel>(listHelper);

        IsPageButtonsPanelVisible = false;
    }

    /// <summary>
    /// Updates components values by fetching it again.
    /// </summary>
    public override void UpdateView()
    {
        // Every UpdateView resets all search filters to their defaults, discarding what the user
        // had entered.
        clanName.text = string.Empty;

        locationType = ClanLocationType.All;
        ClanLocationTypeText = locationType.ToString().Replace('_', ' ');

        minimumTrophies = 0;
        clanMinimumTrophies.text = "0";

        ClansICanJoinToggleValue = false;
        if (ClansICanJoinToggleValue)
        {
            ClansICanJoinToggleLabelText = LocalizationService.Instance.Get("OTHER_ON");
        }
        else
        {
            ClansICanJoinToggleLabelText = LocalizationService.Instance.Get("OTHER_OFF");
        }

        UpdateClanPanelsViews();
    }

    /// <summary>
    /// Actions to be performed before destroying an object.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

        parentWindow = null;
    }

    #endregion

    #region Response Callbacks/Modal Callbacks

    /// <summary>
    /// Performs clan location changed by user.
    /// </summary>
    /// <param name="newLocationType">Selected location type.</param>
    private void OnClanLocationSelected(ClanLocationType newLocationType)
    {
        locationType = newLocationType;

        ClanLocationTypeText = locationType.ToString().Replace('_', ' ');
    }

    /// <summary>
    /// Actions to be performed when a search for clans was successfull.
    /// </summary>
    /// <param name="newPage">Received page of clans.</param>
    /// <param name="oldPage">Page to be kept when the received page is empty.</param>
    private void OnSearchClanSuccess(ClanSearchResultPage newPage, ClanSearchResultPage oldPage = null)
    {
        // Panels are created lazily on the first result, one per local page slot, and reused
        // afterwards.
        if (!clanPanelsFilled)
        {
            FillClanPanelsWithEmpty();
        }

        // For the previous-page path no old page is passed, so an empty page leaves newPage null
        // and only the no-match panel and an error log follow.
        if (newPage.IsSpecialEmptyPage)
        {
            FloatingText.instance.Show("There is nothing more to show.");
            newPage = oldPage;
        }

        // Show no matheching clans info window if there are no clans in received clan list
        noMatchingClansPanel.SetActive((newPage == null || newPage.Data == null || newPage.Data.Count == 0));

        if (newPage != null)
        {
            // A page larger than the panel pool is rejected whole: nothing is shown and the
            // previous state stays on screen.
            if (newPage.Data.Count <= clanPanels.Count)
            {
                for (int i = 0; i < newPage.Data.Count; i++)
                {
                    // One-based position across pages: index within page plus one plus page index
                    // times the DB page capacity.
                    clanPanels[i].Init(newPage.Data[i], i + 1 + (newPage.Index * ClanSearchResult.ClanSearchParametersDBPageCapacity), this);
                    clanPanels[i].Show();
                }

                for (int i = newPage.Data.Count; i < clanPanels.Count; i++)
                {
                    clanPanels[i].Hide();
                }

                // Show/Hide page buttons
                CurrentPageIx = newPage.Index;
                IsPrevPageButtonVisible = CurrentPageIx > 0;
                IsNextPageButtonVisible = !newPage.IsLastPage;
                // The page button row is hidden only when there is a single page.
                IsPageButtonsPanelVisible = IsPrevPageButtonVisible || IsNextPageButtonVisible;

                currentPage = newPage;

                RevertScrollContentPosition();
            }
            else
            {
                Debug.LogError(string.Format("page.Data.Count > clanPanels.Count, because ClanSearchResult.ClanSearchParametersDBPageCapacity: {0} is larger than ClanManager.ClanSearchParametersLocalPageCapacity: {1}", 
                    ClanSearchResult.ClanSearchParametersDBPageCapacity, ClanManager.ClanSearchParametersLocalPageCapacity));
            }
        }
        else
        {
            Debug.LogError("ClanSearchResultPage page is null");
        }
    }

    /// <summary>
    /// Actions to be performed when a search for clans was unseccessfull.
    /// </summary>
    private void OnSearchClanFail(ClanManagerClanSearchFailCallbackType failCallbackType)
    {
        if (failCallbackType == ClanManagerClanSearchFailCallbackType.LongRequestDelay)
        {
            FloatingText.instance.Show(LocalizationService.Instance.Get("CLAN_SEARCH_LONG_REQUEST"));
        }
        else
        {
            FloatingText.instance.Show(LocalizationService.Instance.Get("CLAN_SEARCH_CLAN_FAIL"), Color.red);
        }
    }

    #endregion

    #region Misc

    /// <summary>
    /// Fills clan panles with empty initial informations.
    /// </summary>
    private void FillClanPanelsWithEmpty()
    {
        // The pool size is the local page capacity, which must be at least the DB page capacity or
        // every page is rejected.
        for (int i = 0; i < ClanManager.ClanSearchParametersLocalPageCapacity; i++)
        {
            clanPanels.AddNew(Vector3.zero).Hide();
        }

        clanPanelsFilled = true;
    }

    private void RevertScrollContentPosition()
    {
        // Resets the list scroll vertically to a fixed offset of 400 while keeping the horizontal
        // position.
        scrollContent.anchoredPosition = new Vector2(scrollContent.anchoredPosition.x, 400);
    }

    /// <summary>
    /// Calls UpdateView on each of visible clan panels.
    /// </summary>
    private void UpdateClanPanelsViews()
    {
        foreach (GUIBuildClanPanel panel in clanPanels)
        {
            // Only active panels refresh; hidden pool panels may hold stale or no clan data.
            if (panel.isActiveAndEnabled)
            {
                panel.UpdateView();
            }
        }
    }

    #endregion
}
