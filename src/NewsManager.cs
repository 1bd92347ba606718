/*
 * Loads the news list from BackendServices once the user is logged in and connected, then prepares
 * each entry's inputs and images before raising onReloadedNews. Start does the first load; for a
 * player still in the tutorial it only marks news as reloaded, with an empty list. A failed load
 * retries after a second and again waits for the connection. Two query methods scan currentNews to
 * decide whether there is anything to show or anything new; they differ only for daily rewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core.Settings;
using System.Linq;
using Core.Enums;

[DefaultValueOnAppResetClass]
public class NewsManager : PersistentSingleton<NewsManager>
{
    private List<News> currentNews = new List<News>();
    /// <summary>
    /// Replaced, not cleared, on each successful load, so a reference held by a caller keeps the
    /// older list.
    /// </summary>
    public List<News> CurrentNews { get { return currentNews; } }

    private bool isNewsReloaded = false;
    /// <summary>
    /// Not reset when a reload starts, so after the first load it stays true through later reloads.
    /// </summary>
    public bool IsNewsReloaded { get { return isNewsReloaded; } }

    public event Action<List<News>> onReloadedNews;

    public void ReloadNews()
    {
        PersistentSingleton<BackendServices>.instance.GetNewsList(OnGotNewsFromDB, OnFailGetNewsFromDB);
    }

    /// <summary>
    /// Returns at the first qualifying entry, and an empty list gives false. Event, daily reward,
    /// daily mission and tier spending news count by presence alone. Unknown types log an error,
    /// and the scan continues.
    /// </summary>
    public bool AreThereAnyNewsToShow()
    {
        for(int i = 0; i < CurrentNews.Count; i++)
        {
            switch(CurrentNews[i].newsType)
            {
                case NewsType.Event: return true;
                case NewsType.BattleLog:
                    if (User.LocalUser.AttacksSinceLastLogin > 0) return true;
                    break;
                case NewsType.Promotion:
                    PromotionData promotionData = PersistentSingleton<ShopManager>.instance.promotionsList.FindPromotionById(CurrentNews[i].GetInput(NewsInputType.PromotionId));
                    if (promotionData != null)
                    {
                        if (promotionData.IsPromotionActive)
                        {
                            return true;
                        }
                    }
                    break;
                case NewsType.DailyReward: return true;
                case NewsType.DailyMission:
                    return true;
                case NewsType.FriendsReward:
                    if(FriendsManager.instance.AchievedRewardsCount > 0)
                    {
                        return true;
                    }
                    break;
                case NewsType.TierSpending :
                    return true;
                default:
                    Debug.LogError("Not implemented news Type in AreThereAnyNewsToShow() in NewsManager, NewsType: " + CurrentNews[i].newsType);
                    break;
            }
        }
        return false;
    }
    /// <summary>
    /// Same scan as AreThereAnyNewsToShow, except that DailyReward counts only when the local user
    /// has a free spin.
    /// </summary>
    public bool IsThereSomethingNewInNews()
    {
        for (int i = 0; i < CurrentNews.Count; i++)
        {
            switch (CurrentNews[i].newsType)
            {
                case NewsType.Event: return true;
                case NewsType.BattleLog:
                    if (User.LocalUser.AttacksSinceLastLogin > 0) return true;
                    break;
                case NewsType.Promotion:
                    PromotionData promotionData = PersistentSingleton<ShopManager>.instance.promotionsList.FindPromotionById(CurrentNews[i].GetInput(NewsInputType.PromotionId));
                    if(promotionData != null)
                    {
                        if (promotionData.IsPromotionActive)
                        {
                            return true;
                        }
                    }
                    break;
                case NewsType.DailyReward:
                    if(User.LocalUser.HasFreeSpin())
                    {
                        return true;
                    }
                    break;
                case NewsType.DailyMission: return true;
                case NewsType.FriendsReward:
                    if (FriendsManager.instance.AchievedRewardsCount > 0)
                    {
                        return true;
                    }
                    break;
                case NewsType.TierSpending: return true;
                default:
                    Debug.LogError("Not implemented news Type in AreThereAnyNewsToShow() in NewsManager, NewsType: " + CurrentNews[i].newsType);
                    break;
            }
        }
        return false;
    }

    //Newsy moga byc zaladowane albo wtedy kiedy newsy sa potrzebne przy wchodzeniu na scene, albo juz wcześniej
    private IEnumerator Start()
    {
        // Polls at each end of frame until logged in and not disconnected. Tutorial players get no
        // request here: IsNewsReloaded becomes true with an empty list.
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        while (!(PersistentSingleton<BackendServices>.instance.IsLoggedIn) || PersistentSingleton<BackendServices>.instance.IsDisconnected)
        {
            yield return wait;
        }
        if (User.LocalUser.TutorialFinished)
        {
            ReloadNews();
        }
        else
        {
            isNewsReloaded = true;
        }
    }

    private IEnumerator LateReloadNewsCoroutine()
    {
        // The one-second delay comes before the connection wait. A further failure ends in
        // OnFailGetNewsFromDB again, which schedules another retry the same way.
        yield return new WaitForSeconds(1.0f);
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        while (!(PersistentSingleton<BackendServices>.instance.IsLoggedIn) || PersistentSingleton<BackendServices>.instance.IsDisconnected)
        {
            yield return wait;
        }

        ReloadNews();
    }

    private void OnFailGetNewsFromDB()
    {
        Debug.LogError("Unable to get news from DB");
        StartCoroutine(LateReloadNewsCoroutine());
    }

    private void OnGotNewsFromDB(List<News> newsList)
    {
        // Copied so currentNews does not share the caller's list object.
        currentNews = new List<News>(newsList);

        StartCoroutine(LoadNonDBNewsAndImages());
    }

    /// <summary>
    /// Entries are prepared one at a time, each waiting for its image coroutine and one extra
    /// frame, and the event fires only after all of them. foreach reads currentNews once, so a
    /// newer load that replaces it mid-way does not change this pass.
    /// </summary>
    private IEnumerator LoadNonDBNewsAndImages()
    {
        foreach (News news in currentNews)
        {
            news.ReloadInputsPairs();
            yield return StartCoroutine(news.TryLoadImagesCoroutine());
            yield return null;
        }

        isNewsReloaded = true;

        if (onReloadedNews != null)
        {
            onReloadedNews(currentNews);
        }
    }
}
