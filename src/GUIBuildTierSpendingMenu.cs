/*
 * Shows one tier-spending event taken from the window parameters: the amount spent, the rounds
 * left, one reward panel per tier, and a time-left text that refreshes every second while the menu
 * is open. Show reads the event data, calls the base Show, then starts the countdown; Hide stops
 * it. UpdateView rebuilds all tier panels from the current data each time it runs. ClaimTier sends
 * one redeem request at a time and redraws once the server confirms it.
 */
using System.Collections;
using Core.Enums;
using Foundation;
using UIPro;
using UnityEngine;

/// <summary>
/// A tier-spending event: the player's spending (exp) of the event's currency, the time left in the
/// round, and one panel per tier with its reward; a tier's reward can be claimed once the spending
/// reaches its trigger.
/// </summary>
public class GUIBuildTierSpendingMenu : GUIBuildViewModel
{
	/// <summary>
	/// Opens the menu on one tier-spending event.
	/// </summary>
	public class TierSpendingWindowModeParameters : WindowModeParameters
	{
		public readonly GUIBuildTierSpendingMenuDataModel dataModel;

		public TierSpendingWindowModeParameters(GUIBuildTierSpendingMenuDataModel dataModel)
		{
			this.dataModel = dataModel;
		}
	}

	public ProListHelper rewardPanelsPLH;

	private ProList<GUIBuildTierSpendingMenuRewardPanel> rewardPanels;
	private TierSpendingData tierSpendingData;
	private Coroutine timeLeftCoroutine;
	private bool isRequestPending;

	private string expText;
	public string ExpText
	{
		get { return expText; }
		set
		{
			expText = value;
			NotifyProperty("ExpText", ExpText);
		}
	}

	private string timeLeftText;
	public string TimeLeftText
	{
		get { return timeLeftText; }
		set
		{
			timeLeftText = value;
			NotifyProperty("TimeLeftText", TimeLeftText);
		}
	}

	private int roundsLeft;
	public int RoundsLeft
	{
		get { return roundsLeft; }
		set
		{
			roundsLeft = value;
			NotifyProperty("RoundsLeft", RoundsLeft);
		}
	}

	public override void Show()
	{
		// Missing parameters, or parameters of another type, keep the event that was shown before.
		var parameters = windowModeParameters as TierSpendingWindowModeParameters;
		if (parameters != null && parameters.dataModel != null)
		{
			tierSpendingData = parameters.dataModel.TierSpendingData;
		}

		base.Show();

		// Stopping the earlier countdown first means a repeated Show never runs two loops.
		if (timeLeftCoroutine != null)
		{
			StopCoroutine(timeLeftCoroutine);
		}
		if (tierSpendingData != null)
		{
			timeLeftCoroutine = StartCoroutine(UpdateTimeLeft());
		}
	}

	public override void Hide()
	{
		if (timeLeftCoroutine != null)
		{
			StopCoroutine(timeLeftCoroutine);
			timeLeftCoroutine = null;
		}
		base.Hide();
	}

	public override void UpdateView()
	{
		base.UpdateView();

		if (tierSpendingData == null)
		{
			return;
		}

		// Gems shows the gem sprite; any other currency shows gold.
		string currencySprite = TMProSprites.GetSpriteString(tierSpendingData.currencyType == CurrencyType.Gems ? TMProSprites.Gem : TMProSprites.Gold);
		ExpText = tierSpendingData.exp + currencySprite;
		RoundsLeft = tierSpendingData.roundsLeft;

		if (rewardPanels == null)
		{
			rewardPanels = new ProList<GUIBuildTierSpendingMenuRewardPanel>(rewardPanelsPLH);
		}
		// Panels are reused, so earlier tiers do not pile up when the view is rebuilt.
		rewardPanels.RecycleAll();

		// Each tier's progress runs from the previous tier's trigger to its own.
		int previousTrigger = 0;
		// With triggers 100 and 250, panel 1 gets previous trigger 0 and panel 2 gets previous
		// trigger 100.
		for (int i = 0; i < tierSpendingData.tiers.Count; i++)
		{
			TierData tier = tierSpendingData.tiers[i];
			GUIBuildTierSpendingMenuRewardPanel panel = rewardPanels.AddNew();
			panel.Init(this);
			panel.Prepare(new GUIBuildTierSpendingMenuRewardPanelDataModel(tier, tierSpendingData.exp, i + 1, previousTrigger, tierSpendingData.currencyType));
			panel.UpdateView();
			previousTrigger = tier.trigger;
		}
	}

	/// <summary>
	/// Redeems the tier's reward; the panel shows it claimed once the server confirms.
	/// </summary>
	public void ClaimTier(TierData tierData)
	{
		// The pending flag blocks a second claim until the server answers, whether it succeeds or
		// fails.
		if (tierSpendingData == null || isRequestPending)
		{
			return;
		}

		// The tier's position in the list is the id sent to the server; a tier from another event
		// gives -1 and is ignored.
		int tierId = tierSpendingData.tiers.IndexOf(tierData);
		if (tierId < 0 || tierData.isRedeemed || tierSpendingData.exp < tierData.trigger)
		{
			return;
		}

		isRequestPending = true;
		// The throbber stays up until one of the two callbacks clears the flag.
		LoadingThrobber.instance.WaitFor(() => !isRequestPending, null, true);

		PersistentSingleton<BackendServices>.instance.RedeemTier(tierSpendingData.tierSpendingId, tierId, () =>
		{
			isRequestPending = false;
			// The tier is marked redeemed only on success, so after a failure it can still be
			// claimed.
			tierData.isRedeemed = true;
			UpdateView();
		}, () =>
		{
			isRequestPending = false;
			FloatingText.instance.ShowRequestFail();
		});
	}

	private IEnumerator UpdateTimeLeft()
	{
		var wait = new WaitForSeconds(1f);
		while (tierSpendingData != null)
		{
			// With no end date, or an end date already past, the text shows zero.
			double secondsLeft = tierSpendingData.GetEndRoundDate().HasValue ? tierSpendingData.GetTimeLeftInSeconds() : 0;
			TimeLeftText = TimeFormatter.GetPrettyTimeFormat((float)(secondsLeft > 0 ? secondsLeft : 0), 2);
			yield return wait;
		}
		timeLeftCoroutine = null;
	}
}
