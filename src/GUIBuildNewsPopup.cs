/*
 * Shows a paged news popup: the current news list is filtered, split into pages of five, and one
 * page at a time is shown in the news panel, with one dot per page. Pages advance automatically
 * after autoChangeTime seconds unless the main pointer is held. A fast horizontal swipe over the
 * panel moves forward or back, and both directions wrap at the ends. A page change only hands the
 * new list to the panel, plays its ShowNext or ShowPrevious animation with the buttons disabled,
 * and refreshes the panel's renderer colours each frame while the animation runs. Refilling and
 * re-enabling the buttons is left to the panel's MiddleOfChangingPanelAnimation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core.Enums;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Utilities;
using UIPro;
using TMPro;
using UnityEngine.Serialization;

public class GUIBuildNewsPopup : GUIBasePopupWindow
{
    public GUIBuildNewsPopupNewsPanel newsPanel;
    public GUIBuildNewsPopupDotIndicatorsPanel dotIndicatorsPanel;

    /// <summary>
    /// Removals done by the availability checks act on this list, not on the manager's collection
    /// it was copied from.
    /// </summary>
    private readonly List<News> receivedNews = new List<News>();
    private readonly List<NewsContainer> newsContainersList = new List<NewsContainer>();

    /// <summary>
    /// Index into newsContainersList of the page shown; it is also the index of the active dot.
    /// </summary>
    private int currentNewsContainerIndex = 0;

    private Vector2 dragStartPosition;
    private float dragStartTime;
    /// <summary>
    /// isDraggingPanel becomes true only after the pointer moves more than 10 units from where it
    /// was pressed. News buttons ignore clicks while it is set, so a swipe does not also open a
    /// news item.
    /// </summary>
    private bool isDraggingPanel;
    private bool hasStartedDraggingPanel;

    /// <summary>
    /// Time.time of the last page change, manual or automatic; Update advances once autoChangeTime
    /// has passed since it.
    /// </summary>
    private float lastChangeTime;
    
    private IEnumerator refreshCanvasRendererGroupCoroutine;
    private CanvasRendererGroup newsPanelCanvasRenderGroup;
    
    /// <summary>
    /// Threshold in screen units per second, compared against the horizontal drag length divided by
    /// the drag duration.
    /// </summary>
    [SerializeField] private float minVelocityToSwipe = 1000;
    [SerializeField] private float minDrag = 50;
    [SerializeField] private float autoChangeTime = 5.0f;

    const float showNextPanelAnimationTime = 0.3f;

    public bool IsDraggingPanel
    {
        get { return this.isDraggingPanel; }
    }

    protected override void Awake()
    {
        // The renderer group is needed by RefreshCanvasRendererGroup during page animations. The
        // panel gets a back reference so its buttons can reach IsDraggingPanel and Hide.
        newsPanelCanvasRenderGroup = GetComponentInChildren<CanvasRendererGroup>();
        newsPanel.SetParent(this);
    }

    public override void Show()
    {
        base.Show();

        // Pages are rebuilt on each Show, so changes to the news since the last opening are picked
        // up.
        Initialize();
        
        AnalyticsManager.SendScreen(AnalyticsScreen.Welcome, AnalyticsSource.Base);
    }

    private void OnEnable()
    {
        // Drag handlers are attached only if the pointer controller exists at enable time. They
        // are detached the same way on disable, so a hidden popup does not react to drags.
        if (Singleton<PointerController>.instance == null)
            return;

        Singleton<PointerController>.instance.eventMainPointerDown += OnDragStart;
        Singleton<PointerController>.instance.eventMainPointerDragStop += OnDragStop;
        Singleton<PointerController>.instance.eventMainPointerDragMove += OnDragMove;
    }

    private void OnDisable()
    {
        if (Singleton<PointerController>.instance == null)
            return;

        Singleton<PointerController>.instance.eventMainPointerDown -= OnDragStart;
        Singleton<PointerController>.instance.eventMainPointerDragStop -= OnDragStop;
        Singleton<PointerController>.instance.eventMainPointerDragMove -= OnDragMove;
    }
    
    private void Update()
    {
        // Example: with autoChangeTime 5 and a change at 10 s, the next automatic change happens
        // on the first frame after 15 s, unless the pointer is held then. With fewer than two
        // pages, ShowNextNewsPanel returns early, but the timer is still reset.
        if ((lastChangeTime + autoChangeTime < Time.time) && !Singleton<PointerController>.instance.IsMainPointerHolding)
        {
            lastChangeTime = Time.time;
            ShowNextNewsPanel();
        }
    }

    private void Initialize()
    {
        receivedNews.Clear();
        receivedNews.AddRange(PersistentSingleton<NewsManager>.instance.CurrentNews);
        // Filtering happens before paging so that removed news leave no gaps in the pages.
        CheckSpecificNewsAvailability();

        newsContainersList.Clear();
        for (int i = 0; i < receivedNews.Count; i++)
        {
            // Every fifth news opens a new page, and i / 5 picks that page: 12 news give pages of
            // 5, 5 and 2.
            if (i % 5 == 0)
            {
                newsContainersList.Add(new NewsContainer());
            }

            newsContainersList[i / 5].AddNews(receivedNews[i]);
        }

        int index;
        // Page count is (Count - 1) / 5 + 1, so 12 news light 3 dots; with 0 news this still
        // yields 1 dot, matching the single empty page added below.
        for (index = 0; index < (receivedNews.Count - 1) / 5 + 1; index++)
        {
            // The dot list must hold at least as many dots as there are pages.
            dotIndicatorsPanel.DotIndicatorsList[index].gameObject.SetActive(true);
        }

        for (; index < dotIndicatorsPanel.DotIndicatorsList.Count; index++)
        {
            dotIndicatorsPanel.DotIndicatorsList[index].gameObject.SetActive(false);
        }

        // With no news, one empty page is still added so that index 0 and dot 0 stay valid.
        if (newsContainersList.Count == 0)
        {
            newsContainersList.Add(new NewsContainer());
        }

        currentNewsContainerIndex = 0;
        // The first page is filled directly with RefreshShownNews, without the change animation.
        UpdateNewsPanelWithCurrentNewsContainer();

        newsPanel.RefreshShownNews();
        dotIndicatorsPanel.SetActive(currentNewsContainerIndex);

        lastChangeTime = Time.time;
    }

    private void UpdateNewsPanelWithCurrentNewsContainer()
    {
        newsPanel.UpdateNewsList(newsContainersList[currentNewsContainerIndex].NewsList);
    }

    private void ShowNextNewsPanel()
    {
        // Fewer than two pages leaves nothing to cycle to, so the index stays 0.
        if (newsContainersList.Count < 2)
        {
            return;
        }

        // Advances with wraparound: with 3 pages the order is 0, 1, 2, 0.
        if (currentNewsContainerIndex < newsContainersList.Count - 1)
        {
            currentNewsContainerIndex += 1;
        }
        else
        {
            currentNewsContainerIndex = 0;
        }

        UpdateNewsPanelWithCurrentNewsContainer();
        dotIndicatorsPanel.SetActive(currentNewsContainerIndex);

        // The buttons stay disabled until the panel's MiddleOfChangingPanelAnimation refills them
        // and turns them back on.
        newsPanel.SetButtonsInteractable(false);

        newsPanel.Animator.Play("ShowNext");

        StartRefreshCanvasRendererGroupCoroutine();
    }

    private void ShowPreviousNewsPanel()
    {
        if (newsContainersList.Count < 2)
        {
            return;
        }

        if (currentNewsContainerIndex > 0)
        {
            currentNewsContainerIndex -= 1;
        }
        else
        {
            // Going back from page 0 wraps to the last page.
            currentNewsContainerIndex = newsContainersList.Count - 1;
        }

        UpdateNewsPanelWithCurrentNewsContainer();
        dotIndicatorsPanel.SetActive(currentNewsContainerIndex);

        newsPanel.Animator.Play("ShowPrevious");
        newsPanel.SetButtonsInteractable(false);

        StartRefreshCanvasRendererGroupCoroutine();
    }

    private void OnDragStart(int pointerId, Vector2 screenPos)
    {
        if (newsContainersList.Count < 2)
        {
            return;
        }

        // Only the first current pointer is inspected, and the drag counts only if its GUI hits
        // include the news panel object itself.
        PointerController.Pointer pointer = Singleton<PointerController>.instance.currentPointers.FirstOrDefault();
        if (pointer == null)
            return;
        if (pointer.guiObjectsHit == null)
            return;

        for (int i = 0; i < pointer.guiObjectsHit.Count; i++)
        {
            if (pointer.guiObjectsHit[i].gameObject == newsPanel.gameObject)
            {
                hasStartedDraggingPanel = true;
                break;
            }
        }

        if (!hasStartedDraggingPanel)
        {
            return;
        }

        // The start position and time feed the velocity check in OnDragStop.
        dragStartPosition = screenPos;
        dragStartTime = Time.time;
    }

    private void OnDragMove(int pointerId, Vector2 screenPos)
    {
        if (isDraggingPanel)
            return;

        // 10 screen units of movement is the threshold between a tap and a drag.
        if (Vector3.Distance(dragStartPosition, screenPos) > 10)
        {
            isDraggingPanel = true;
        }
    }

    private void OnDragStop(int pointerId, Vector2 screenPos)
    {
        if (!isDraggingPanel)
        {
            return;
        }

        // Both flags are reset before deciding, so each drag triggers at most one page change.
        hasStartedDraggingPanel = false;
        isDraggingPanel = false;

        // The drag length is positive when the pointer moved left. From x 600 to x 400 in 0.1 s
        // gives 200 / 0.1 = 2000, above the default 1000, so the next page is shown. Moving right
        // gives a negative velocity and the previous page.
        float dragLength = dragStartPosition.x - screenPos.x;
        float dragDuration = Time.time - dragStartTime;

        float velocity = dragLength / dragDuration;

        if (Mathf.Abs(velocity) > minVelocityToSwipe)
        {
            lastChangeTime = Time.time;
            if (velocity < 0)
            {
                ShowPreviousNewsPanel();
            }
            else
            {
                ShowNextNewsPanel();
            }
        }
    }

    private void StartRefreshCanvasRendererGroupCoroutine()
    {
        // Stops a refresh loop still running from an earlier change, so at most one loop runs at a
        // time.
        if (refreshCanvasRendererGroupCoroutine != null)
        {
            StopCoroutine(refreshCanvasRendererGroupCoroutine);
            refreshCanvasRendererGroupCoroutine = null;
        }


        StartCoroutine(refreshCanvasRendererGroupCoroutine = RefreshCanvasRendererGroup());
    }

    private IEnumerator RefreshCanvasRendererGroup()
    {
        var time = Time.time;
        // Refreshes once per frame, at end of frame, for showNextPanelAnimationTime (0.3 s). It
        // then clears the field so the next start finds nothing to stop.
        while (time + showNextPanelAnimationTime > Time.time)
        {
            newsPanelCanvasRenderGroup.RefreshProImagesAndTextMeshProColors();
            yield return new WaitForEndOfFrame();
        }
        refreshCanvasRendererGroupCoroutine = null;
    }

    private void CheckSpecificNewsAvailability()
    {
        // An exception from any check is logged and the remaining checks are skipped, so the list
        // stays as filtered up to that point.
        try
        {
            CheckBattleLogNewsAvailability();
            CheckPromotionNewsAvailability();
            CheckDailyMissionsNewsAvailability();
            CheckDailyRewardsNewsAvailability();
            CheckFriendsRewardNewsAvailability();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    private void CheckBattleLogNewsAvailability()
    {
        // Only the first battle log news is checked; it is dropped when there were no attacks
        // since the last login.
        int newsIndex = receivedNews.IndexOf(news => news.newsType == NewsType.BattleLog);

        if (newsIndex >= 0 && User.LocalUser.AttacksSinceLastLogin <= 0)
        {
            receivedNews.RemoveAt(newsIndex);
        }
    }

    private void CheckPromotionNewsAvailability()
    {
        List<News> allPromotionNews = receivedNews.FindAll(news => news.newsType == NewsType.Promotion);

        for (int i = 0; i < allPromotionNews.Count; ++i)
        {
            // The index is looked up again on each pass because earlier removals shift the
            // positions.
            int index = receivedNews.IndexOf(allPromotionNews[i]);
            PromotionData promotionData = PersistentSingleton<ShopManager>.instance.promotionsList.FindPromotionById(receivedNews[index].GetInput(NewsInputType.PromotionId));

            // The news is dropped when the shop does not know its promotion id or the promotion is
            // inactive.
            if (promotionData == null || !promotionData.IsPromotionActive)
            {
                receivedNews.RemoveAt(index);
            }
        }
    }

    private void CheckDailyMissionsNewsAvailability()
    {
    }
    
    private void CheckDailyRewardsNewsAvailability()
    {
    }
    
    private void CheckFriendsRewardNewsAvailability()
    {
        // Same rule as for the battle log: the first friends reward news is removed when no
        // rewards have been achieved.
        int newsIndex = receivedNews.IndexOf(news => news.newsType == NewsType.FriendsReward);

        if (newsIndex >= 0 && PersistentSingleton<FriendsManager>.instance.AchievedRewardsCount <= 0)
        {
            receivedNews.RemoveAt(newsIndex);
        }
    }
}
