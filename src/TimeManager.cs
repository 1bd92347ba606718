/*
 * Keeps a clock corrected by the backend's server time. CreateServerTimeDiff requests that time
 * and retries once on failure, and OnGetServerTime stores the offset between server and device
 * UTC. CurrentTime adds that offset to the device clock, or returns the plain device time until
 * the first answer arrives. IsTimeValid is false while a request is out, and CurrentTimeAsync
 * holds callers until OnGetServerTime raises onTimeDownloadedFromServer.
 */
using System;

using UnityEngine;

using DateTime = System.DateTime;



public static class TimeManager
{
    /// <summary>
    /// Becomes true after the first successful server answer and is never reset, so CurrentTime
    /// ignores timeDiff only before that answer.
    /// </summary>
    static bool isInstatiated = false;

    static DateTime serverTime;
    /// <summary>
    /// Server UTC minus device UTC; positive when the device clock is behind.
    /// </summary>
    static TimeSpan timeDiff;
    static float lastServerCompareTime = -1000;
    static bool isRequestPending = false;

    /// <summary>
    /// Starts with an empty handler, so the Invoke in OnGetServerTime never meets a null delegate.
    /// </summary>
    public static event Action<DateTime> onTimeDownloadedFromServer = (DateTime a) => { };
    public static event Action onSystemTimeValidationBegin;
    public static event Action onNetworkTimeValidationBegin;

    public static DateTime CurrentTime {
        get {
            if( !isInstatiated ) {
                return DateTime.Now;
            }

            var currTime = DateTime.Now;
            currTime += timeDiff;
            return currTime;
        }
    }

    public static DateTime CurrentUTCTime {
        get {
            return CurrentTime.ToUniversalTime();
        }
    }

    public static long CurrentUTCTimestamp {
        get {
            return CurrentUTCTime.ToTimestamp();
        }
    }

    public static bool IsTimeValid {
        get; private set;
    }

    /// <summary>
    /// With a valid time the callback runs at once; otherwise it waits for the next successful
    /// server answer.
    /// </summary>
    public static void CurrentTimeAsync(Action<DateTime> currentTime)
    {
        if ( !IsTimeValid )
        {
            Action<DateTime> once = null;
            once = (DateTime t) => {
                onTimeDownloadedFromServer -= once;
                currentTime.Invoke( t );
            };
            onTimeDownloadedFromServer += once;
        }
        else
        {
            currentTime.Invoke( CurrentTime );
        }
    }

    internal static void CreateServerTimeDiff(bool isRetry = false)
    {
        // Once instantiated, a pending request is already in flight, so no second one is sent.
        if( isInstatiated && !IsTimeValid && isRequestPending && !isRetry) {
            return;
        }

        if (onNetworkTimeValidationBegin != null) {
            onNetworkTimeValidationBegin();
        }

		IsTimeValid = false;
        isRequestPending = true;

        // A failed first attempt retries once with isRetry true, which also gets past the
        // pending-request guard; a second failure only logs and clears isRequestPending.
        if (isRetry) {
            PersistentSingleton<BackendServices>.instance.GetServerTime(OnGetServerTime, OnSecondFailGetServerTime);
        }
        else {
            PersistentSingleton<BackendServices>.instance.GetServerTime(OnGetServerTime, OnFailGetServerTime);
        }
    }
  
    static void OnFailGetServerTime() {
        CreateServerTimeDiff(true);
    }

    static void OnSecondFailGetServerTime() {
        isRequestPending = false;
        Debug.LogError("[TimeManager]Unable to get server time");
    }

    static void OnGetServerTime(DateTime date)
    {
        serverTime = date.ToUniversalTime();
        DateTime localTime = DateTime.UtcNow;

        if (isInstatiated)
        {
            var newTimeDiff = serverTime - localTime;
            // Small drifts are ignored: with timeDiff at 10 s, a new offset of 25 s (a change of
            // 15) is dropped, while one of 45 s (a change of 35) replaces it.
            if (Math.Abs(newTimeDiff.Subtract(timeDiff).TotalSeconds) > 30)
            {
                timeDiff = newTimeDiff;
            }
        }
        else
        {
            timeDiff = serverTime - localTime;
        }
            
        Debug.Log("[TimeManager]Time diff to server time: " + timeDiff);

        isInstatiated = true;
		IsTimeValid = true;
        isRequestPending = false;
		// Callbacks from CurrentTimeAsync detach themselves, so each is called once.
		onTimeDownloadedFromServer.Invoke(CurrentTime);
    }
}
