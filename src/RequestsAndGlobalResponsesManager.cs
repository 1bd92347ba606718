/*
 * Keeps a log of successful backend requests and the resource changes each one caused. Each
 * request success appends a record to RGRList and to the pending newRGRs list, and the exp, gold,
 * gems and trophy change events that follow attach their diff to the newest pending record. In
 * LateUpdate every pending record is passed to onNewRGR subscribers and the pending list is
 * emptied, so changes must arrive in the same frame as their request. Consumers find records by
 * request type and remove them with HandleRGR.
 */
using Core.Enums;
using System.Collections.Generic;
using System.Text;
using System;

public class RequestsAndGlobalResponsesManager : PersistentSingleton<RequestsAndGlobalResponsesManager>
{
    const int handledRGRListMaxCount = 40;

    #region RGR Variables
    /// <summary>
    /// Oldest first; records stay until HandleRGR, a removing lookup or ClearRGRList takes them
    /// out.
    /// </summary>
    LinkedList<RequestAndGlobalResponse> RGRList = new LinkedList<RequestAndGlobalResponse>();
    public event Action<RequestAndGlobalResponse> onNewRGR;
    /// <summary>
    /// Records created since the last LateUpdate; only the last one receives resource diffs.
    /// </summary>
    private List<RequestAndGlobalResponse> newRGRs = new List<RequestAndGlobalResponse>(5);

    public int RGRListCount
    {
        get
        {
            return RGRList.Count;
        }
    }
    #endregion

    public void ClearRGRList()
    {
        RGRList.Clear();
    }

    public RequestAndGlobalResponse GetLastRGR()
    {
        if (RGRList.Count == 0)
        {
            return null;
        }
        return RGRList.Last.Value;
    }

    /// <summary>
    /// Returns the oldest matching record, since the list is kept in arrival order; removeFromList
    /// takes it out of the list, so the next call finds the next one.
    /// </summary>
    public RequestAndGlobalResponse GetFirstRGROfRequestType(RequestType requestType, bool unhandledOnly = true, bool removeFromList = false)
    {
        if (RGRList.Count == 0)
        {
            return null;
        }
        RequestAndGlobalResponse result = null;
        LinkedListNode<RequestAndGlobalResponse> current = RGRList.First;
        do
        {
            // With unhandledOnly false every record qualifies; with it true, handled records are
            // skipped.
            if ((unhandledOnly && !current.Value.Handled) || !unhandledOnly)
            {
                if (current.Value.Request == requestType)
                {
                    result = current.Value;
                    break;
                }
            }   
            current = current.Next;
        }
        while(current != null);

        if (removeFromList && result != null)
        {
            // After the break, current still points at the matching node, so removal is by node
            // instead of a second search.
            RGRList.Remove(current);
        }
        return result;
    }

    /// <summary>
    /// The fake record goes through AddRGR, so it becomes the newest pending record, receives each
    /// diff by index pairing, and reaches subscribers at the next LateUpdate; a length mismatch
    /// adds nothing.
    /// </summary>
    public void AddFakeRGR(RequestType requestType, GlobalResponseType[] globalResponseTypes, int[] valueDiffs)
    {
        if(globalResponseTypes.Length != valueDiffs.Length)
        {
            UnityEngine.Debug.LogError(String.Format("Can't add fake RGR of requestType {0}, globalResponseTypes and valueDiffs arrays MUST have same length!", requestType));
            return;
        }

        AddRGR(requestType, true);
        for(int i = 0; i < globalResponseTypes.Length; i++)
        {
            UpdateNewRGR(globalResponseTypes[i], valueDiffs[i]);
        }
    }

    /// <summary>
    /// Removal comes first; LinkedList.Remove returns false for a record not in the list, and
    /// handling twice only logs a warning.
    /// </summary>
    public void HandleRGR(RequestAndGlobalResponse rgr)
    {
        RGRList.Remove(rgr);
        rgr.HandleIt();
    }

    /// <summary>
    /// One buffer shared by all calls and cleared at the start of each ToString.
    /// </summary>
    static StringBuilder sb = new StringBuilder();

    public override string ToString()
    {
        sb.Clear();
        sb.AppendLine("RequestsAndGlobalResponsesManager - RGRList: ");
        if (RGRList == null || RGRList.Count == 0)
        {
            sb.AppendLine("null");
        }
        else
        {
            LinkedListNode<RequestAndGlobalResponse> current = RGRList.First;
            do
            {
                sb.AppendLine(current.Value.ToString());
                current = current.Next;
            }
            while(current != null);
        }

        return sb.ToString();
    }

    public void PrintHandledRGRList()
    {
        UnityEngine.Debug.Log("PrintHandledRGRList() not available on PRODUCTION");
    }

    #region Monobehaviour fucntions

    protected override void OnDestroy()
    {
        base.OnDestroy();
        PersistentSingleton<BackendServices>.instance.onAnyRequestSuccess -= OnAnyRequestSuccess;
        GlobalResponse.onUserExpChange -= OnUserExpChange;
        GlobalResponse.onUserGoldChange -= OnUserGoldChange;
        GlobalResponse.onUserGemsChange -= OnUserGemsChange;
        GlobalResponse.onUserTrophiesChange -= OnUserTrophiesChange;
    }

    /// <summary>
    /// Start subscribes to the backend and the four GlobalResponse events; OnDestroy removes the
    /// same five handlers.
    /// </summary>
    void Start()
    {
        PersistentSingleton<BackendServices>.instance.onAnyRequestSuccess += OnAnyRequestSuccess;
        GlobalResponse.onUserExpChange += OnUserExpChange;
        GlobalResponse.onUserGoldChange += OnUserGoldChange;
        GlobalResponse.onUserGemsChange += OnUserGemsChange;
        GlobalResponse.onUserTrophiesChange += OnUserTrophiesChange;
    }
    #endregion

    #region RGR Functions

    void AddRGR(RequestType requestType, bool isFake = false)
    {
        var rgr = new RequestAndGlobalResponse(requestType, isFake);
        newRGRs.Add(rgr);

        RGRList.AddLast(rgr);
    }

    void UpdateNewRGR(GlobalResponseType globalResponseType, int valueDiff)
    {
        if (newRGRs == null || newRGRs.Count == 0)
        {
            UnityEngine.Debug.LogError(String.Format("Can't update NewRGR, it's null! Did you forget to handle new request in RequestsAndGlobalResponsesManager?\nglobalResponseType: {0}, valueDiff: {1}", globalResponseType, valueDiff));
            return;
        }

        // A handled record, or one that already holds this resource type, is left unchanged with a
        // warning, so only the first diff of each type per request is kept.
        var newestRGR = newRGRs.Last();

        if (newestRGR.Handled)
        {
            UnityEngine.Debug.LogWarning("Can't update NewRGR, it is already handled!" + "\n" + newestRGR);
            return;
        }

        for (int i = 0; i < newestRGR.globalResponses.Count; i++)
        {
            if (newestRGR.globalResponses[i].globalResponseType == globalResponseType)
            {
                UnityEngine.Debug.LogWarning(String.Format("Can't update NewRGR, globalResponses already contains type: {0}!\n{1}", globalResponseType, newestRGR));
                return;
            }
        }

        newestRGR.AddGlobalResponse(globalResponseType, valueDiff);
    }

    #endregion

    #region User Action events
    // Need to unset these events OnDestroy  
    private void OnUserExpChange(int oldVal, int newVal)
    {
        // The diff is new minus old: a change from 120 to 150 is recorded as +30.
        UpdateNewRGR(GlobalResponseType.UserExp, newVal - oldVal);
    }

    private void OnUserGoldChange(int newVal, int oldVal)
    {
        UpdateNewRGR(GlobalResponseType.UserGold, newVal - oldVal);
    }
    private void OnUserGemsChange(int newVal, int oldVal)
    {
        UpdateNewRGR(GlobalResponseType.UserGems, newVal - oldVal);
    }

    private void OnUserTrophiesChange(int oldVal, int newVal)
    {
        UpdateNewRGR(GlobalResponseType.OnUserTrophiesChange, newVal - oldVal);
    }

    private void OnAnyRequestSuccess(RequestType requestType)
    {
        AddRGR(requestType);
    }
    #endregion

    void LateUpdate()
    {
        if (newRGRs != null && newRGRs.Count > 0)
        {
            // Subscribers get pending records in creation order; after the clear, a resource
            // change with no new request in the same frame makes UpdateNewRGR log an error.
            for (int i = 0; i < newRGRs.Count; i++)
            {
                if (onNewRGR != null)
                {
                    onNewRGR(newRGRs[i]);
                }
            }
            newRGRs.Clear();
        }
    }
}
