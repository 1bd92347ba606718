/*
 * Holds one page of news for the news popup, which adds at most five items to each page; NewsList
 * returns the internal list itself.
 */
using Foundation;
using System.Collections.Generic;
using UIPro;
using UnityEngine;
using TMPro;
using Foundation.Databinding;
using Core;

public class NewsContainer
{
    public List<News> NewsList
    {
        get { return this.newsList; }
    }

    private readonly List<News> newsList = new List<News>();

    /// <summary>
    /// Adds news to list
    /// </summary>
    public void AddNews(News news)
    {
        newsList.Add(news);
    }
}
