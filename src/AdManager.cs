/*
 * Wraps the Fyber plugin's rewarded video and virtual currency callbacks and exposes them to the
 * game as C# events. When the backend login succeeds, it starts the SDK with the app id and the
 * logged-in user id, then requests a rewarded video. An available ad is kept in rewardedVideoAd:
 * IsAdAvailable checks it, and ShowRewardedVideoAd uses it up. Whether a reward is granted is
 * settled separately by ValidateRewardedVideoAd, which asks the backend and raises either the
 * granted event or the limit-exceeded event.
 */
using UnityEngine;
using FyberPlugin;
using System;

public class AdManager : PersistentSingleton<AdManager>
{
	private VirtualCurrencyRequester virtualCurrencyRequester;
	/// <summary>
	/// Holds at most one pending rewarded ad. It is set on availability and cleared on show or
	/// start, so a new request is needed after each play.
	/// </summary>
	private Ad rewardedVideoAd;

	/** Application unique identifier */
	private string appId = "YOUR_FYBER_APP_ID";

	/** Application secret to authenticate HMAC mechanism (optional) */
	private string token = "YOUR_FYBER_SECURITY_TOKEN";

	public bool IsAdAvailable
	{
		get
		{
			return rewardedVideoAd != null;
		}
	}

	public event Action onRewardedVideoAdAvailable;
	public event Action onRewardedVideoAdStarted;
	public event Action onRewardedVideoAdRewardGranted;
	public event Action onRewardedVideoAdLimitExceeded;
	public event Action onCurrencyResponse;
	public event Action<AdResult> onAdFinished;

	void OnEnable()
	{
		// Subscribing here and unsubscribing in OnDisable keeps each handler attached once per
		// enable cycle.
		FyberCallback.AdAvailable += OnAdAvailable;
		FyberCallback.RequestFail += OnRequestFail;
		FyberCallback.AdStarted += OnAdStarted;
		FyberCallback.AdFinished += OnAdFinished;
		FyberCallback.VirtualCurrencySuccess += OnCurrencyResponse;
		FyberCallback.VirtualCurrencyError += OnCurrencyErrorResponse;
	}

	void OnDisable()
	{
		FyberCallback.AdAvailable -= OnAdAvailable;
		FyberCallback.RequestFail -= OnRequestFail;
		FyberCallback.AdStarted -= OnAdStarted;
		FyberCallback.AdFinished -= OnAdFinished;
		FyberCallback.VirtualCurrencySuccess -= OnCurrencyResponse;
		FyberCallback.VirtualCurrencyError -= OnCurrencyErrorResponse;
	}

	void Start()
	{
		// Created once here and attached to every rewarded video request, so Start must run before
		// RequestRewardedVideoAd is called.
		virtualCurrencyRequester = VirtualCurrencyRequester.Create ().
			NotifyUserOnReward (false);
		BackendServices.instance.onLoginSuccess += OnLoginSuccess;
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// The backend singleton may already be gone during teardown, so its existence is checked
		// before unsubscribing.
		if (BackendServices.instance != null)
		{
			BackendServices.instance.onLoginSuccess -= OnLoginSuccess;
		}
	}

	private void OnLoginSuccess()
	{
		// A stored devTestFyberId replaces the default app id before the SDK starts.
		if (PlayerPrefs.HasKey("devTestFyberId"))
		{
			appId = PlayerPrefs.GetString("devTestFyberId");
		}
		Settings fyberSettings = Fyber.
			With(appId).
			WithUserId(BackendServices.instance.User.UserId).
			WithSecurityToken(token).
			Start();
		// The first request is sent only after the SDK is started with the user id.
		RequestRewardedVideoAd();
	}

	/**
	 * Called when an ad is available.
	 */
	private void OnAdAvailable (Ad ad)
	{
		switch (ad.AdFormat) {
		case AdFormat.REWARDED_VIDEO:
			rewardedVideoAd = ad;
			Debug.Log ("Rewarded video ad available!");
			if (onRewardedVideoAdAvailable != null)
			{
				onRewardedVideoAdAvailable();
			}
			break;
		default:
			break;
		}
	}

	public void RequestRewardedVideoAd()
	{
		// Each call sends a new request; the outcome arrives later through OnAdAvailable or
		// OnRequestFail.
		RewardedVideoRequester.Create ().
			NotifyUserOnCompletion (false).
			WithVirtualCurrencyRequester(virtualCurrencyRequester).
			Request ();
	}

	private void OnRequestFail (RequestError error)
	{
		Debug.Log ("OnRequestError: " + error.Description);
	}

	/**
	 * Displays a rewarded video ad on the screen. To be used only with rewarded ads.
	 */
	public void ShowRewardedVideoAd()
	{
		if (rewardedVideoAd != null)
		{
			rewardedVideoAd.Start ();
			// The reference is cleared at once, so a repeated call cannot start the same ad twice.
			rewardedVideoAd = null;
		}
	}

	/**
	 * Called when an ad started playing.
	 */
	private void OnAdStarted (Ad ad)
	{
		switch (ad.AdFormat) {
		case AdFormat.REWARDED_VIDEO:
			rewardedVideoAd = null;
			if (onRewardedVideoAdStarted != null)
			{
				onRewardedVideoAdStarted();
			}
			break;
		default:
			break;
		}
	}

	/**
	 * Called when an ad finished playing and informs the final result.
	 */
	private void OnAdFinished (AdResult result)
	{
		switch (result.AdFormat) {
		case AdFormat.REWARDED_VIDEO:
			Debug.Log ("rewarded video closed with result: "+result.Status + "and message: "+ result.Message);
			if (onAdFinished != null)
			{
				onAdFinished(result);
			}
			break;
		default:
			break;
		}
	}

	/**
	 * Called when a virtual currency revenue request succeeds.
	 */
	public void OnCurrencyResponse (VirtualCurrencyResponse response)
	{
		Debug.Log ("Delta of coins: "+response.DeltaOfCoins+". Transaction ID: "+response.LatestTransactionId+".\n"+"Curreny ID: "+ response.CurrencyId+". Currency Name: "+response.CurrencyName);
		if (onCurrencyResponse != null)
		{
			// Listeners are only told that a response came; the coin delta is logged but not
			// passed on.
			onCurrencyResponse();
		}
	}

	/**
	 * Called when a virtual currency revenue request fails.
	 */
	public void OnCurrencyErrorResponse (VirtualCurrencyErrorResponse vcsError)
	{
		Debug.Log (String.Format ("Delta of coins request failed.\nError Type: {0}\nError Code: {1}\nError Message: {2}",
			vcsError.Type, vcsError.Code, vcsError.Message));
	}

	public void ValidateRewardedVideoAd()
	{
		// The first delegate runs on a granted reward and the second runs when the reward limit is
		// exceeded.
		BackendServices.instance.ValidateRewardedVideoAd(
			delegate{
				Debug.Log("You were given a reward!");
				if (onRewardedVideoAdRewardGranted != null)
				{
					onRewardedVideoAdRewardGranted();
				}
			},
			delegate{
				Debug.LogError("You exceeded the limit of rewards!");
				if (onRewardedVideoAdLimitExceeded != null)
				{
					onRewardedVideoAdLimitExceeded();
				}
			});
	}
}
