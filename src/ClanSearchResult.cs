using System;
using System.Collections.Generic;

/// <summary>
/// Caches pages for one set of search parameters. Pages are stored in order and a page's Index
/// always equals its position in the list.
/// </summary>
public class ClanSearchResult
{
    public const int ClanSearchParametersDBPageCapacity = 50;

    /// <summary>
    /// A whole record older than this marks every stored page stale on the next add or update.
    /// </summary>
    private const int searchResultsFreshTime = 60; // In seconds

    // Search paraameters.
    private ClanSearchParameters parameters;

    // Search results for specified parameters. It contains as many entries as we already got from search from DB.
    private DateTime searchResultsTimeStamp;
    private List<ClanSearchResultPage> searchResults;

    public ClanSearchResult(ClanSearchParameters parameters)
    {
        this.parameters = parameters;

        searchResultsTimeStamp = TimeManager.CurrentTime;
        searchResults = new List<ClanSearchResultPage>();
    }

    public ClanSearchParameters Parameters
    {
        get { return parameters; }
    }

    public int SearchResultsCount
    {
        get { return searchResults.Count; }
    }

    private bool AreSearchResultsFresh
    {
        // Inclusive bound: a record exactly 60 seconds old still counts as fresh.
        get { return ((TimeManager.CurrentTime - searchResultsTimeStamp).TotalSeconds <= searchResultsFreshTime); }
    }

    // Return already-stored search results page. Only if search results record is still fresh, and the specified page is also fresh, otherwise returns null.
    public ClanSearchResultPage GetSearchResultsPage(int pageIx)
    {
        // A negative pageIx passes this check and fails in the list indexer instead.
        if (pageIx > (searchResults.Count - 1))
        {
            throw new IndexOutOfRangeException(string.Format("Search results contains only {0} pages, but you are trying to get data for {1}. page (zero-based index).", searchResults.Count, pageIx));
        }

        // Null means the caller should fetch the page again and pass it to
        // UpdateSearchResultsPage; the page stays stored.
        return (AreSearchResultsFresh && searchResults[pageIx].IsFresh) ? searchResults[pageIx] : null;
    }

    // Update data of already-stored search results page.
    public ClanSearchResultPage UpdateSearchResultsPage(int pageIx, List<ClanData> pageData)
    {
        if (pageIx > (searchResults.Count - 1))
        {
            throw new IndexOutOfRangeException(string.Format("Search results contains only {0} pages, but you are trying to refresh {1}. page (zero-based index).", searchResults.Count, pageIx));
        }

        // If search results record is outdated, reset the "is fresh" property for all pages.
        if (!AreSearchResultsFresh)
        {
            // The pages are marked stale before the timestamp is reset below, so untouched pages
            // are not treated as fresh again.
            for (int i = 0; i < searchResults.Count; ++i)
            {
                searchResults[i].SetIsFresh(false);
            }
        }

        // Update page data.
        ClanSearchResultPage tmpSearchResultPage = searchResults[pageIx];
        tmpSearchResultPage.UpdateData(pageData);

        // If there are less results than page capacity, it means it's the last page of data we probably know.
        // If we get some other new page, it would mean if was not the last one at all. We correct it then.
        if (tmpSearchResultPage.Data.Count < ClanSearchParametersDBPageCapacity)
        {
            // At most one page carries the last-page flag, so it is cleared everywhere first. A
            // full page of exactly 50 leaves the existing flags alone.
            for (int i = 0; i < searchResults.Count; ++i)
            {
                searchResults[i].SetIsLastPage(false);
            }

            tmpSearchResultPage.SetIsLastPage(true);
        }

        // Reset time stamp of whole-results-record.
        searchResultsTimeStamp = TimeManager.CurrentTime;

        return tmpSearchResultPage;
    }

    // Add another search results page. We always add a single page when we pull results from DB (or we may pull it for next entries as well).
    public ClanSearchResultPage AddSearchResultsPage(List<ClanData> pageData)
    {
        // If search results record is outdated, reset the "is fresh" property for all pages.
        if (!AreSearchResultsFresh)
        {
            for (int i = 0; i < searchResults.Count; ++i)
            {
                searchResults[i].SetIsFresh(false);
            }
        }

        // Add new page.
        ClanSearchResultPage tmpSearchResultPage = new ClanSearchResultPage(searchResults.Count, pageData);

        // If there are less results than page capacity, it means it's the last page of data we probably know.
        // If we get some other new page, it would mean if was not the last one at all. We correct it then.
        if (tmpSearchResultPage.Data.Count < ClanSearchParametersDBPageCapacity)
        {
            for (int i = 0; i < searchResults.Count; ++i)
            {
                searchResults[i].SetIsLastPage(false);
            }

            tmpSearchResultPage.SetIsLastPage(true);
        }

        // Add new page to list.
        searchResults.Add(tmpSearchResultPage);

        // Reset time stamp of whole-results-record.
        searchResultsTimeStamp = TimeManager.CurrentTime;

        return tmpSearchResultPage;
    }

    // Sets spcified page as the last one and removes all results after that page. It ensures that there are no wrong or already outdated pages.
    public void SetSpecifiedPageAsTheLastOneAndRemoveRestAfter(int pageIx)
    {
        // Throws on an empty list instead of returning.
        if (searchResults.Count <= 0)
        {
            throw new Exception("searchResults are empty");
        }

        int lastPageIx = (searchResults.Count - 1);

        if (pageIx > lastPageIx)
        {
            throw new IndexOutOfRangeException(string.Format("Search results contains only {0} pages, but you are trying to do something on {1}. page (zero-based index).", searchResults.Count, pageIx));
        }

        // Resets any "is last page" flags, because we set new last page.
        for (int i = 0; i < searchResults.Count; ++i)
        {
            searchResults[i].SetIsLastPage(false);
        }

        // Set new last page.
        searchResults[pageIx].SetIsLastPage(true);

        // No more pages to remove.
        if (pageIx == lastPageIx)
        {
            return;
        }

        // Remove all pages after that page.
        searchResults.RemoveRange(pageIx + 1, (lastPageIx - pageIx));

        return;
    }
}

public class ClanSearchResultPage
{
    /// <summary>
    /// One instance is shared by every caller and created lazily on first access.
    /// </summary>
    private static ClanSearchResultPage specialEmptyPage;

    public ClanSearchResultPage(int index, List<ClanData> data)
    {
        Index = index;

        Data = data;

        // A new page is always fresh and is marked last only by ClanSearchResult.
        IsFresh = true;
        IsLastPage = false;
    }

    public static ClanSearchResultPage SpecialEmptyPage
    {
        get
        {
            if (specialEmptyPage == null)
            {
                // Data is null here, so callers must check IsSpecialEmptyPage before reading Data.
                specialEmptyPage = new ClanSearchResultPage(9999, null);
                specialEmptyPage.IsSpecialEmptyPage = true;
            }

            return specialEmptyPage;
        }
    }

    public int Index { get; private set; }

    public List<ClanData> Data { get; private set; }

    public bool IsFresh { get; private set; }

    public bool IsLastPage { get; private set; }

    public bool IsSpecialEmptyPage { get; private set; }

    public void UpdateData(List<ClanData> newData)
    {
        Data = newData;
        IsFresh = true;
    }

    public void SetIsFresh(bool newVal)
    {
        IsFresh = newVal;
    }

    public void SetIsLastPage(bool newVal)
    {
        IsLastPage = newVal;
    }
}
