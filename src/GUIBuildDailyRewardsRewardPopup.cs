/*
 * Shows one daily reward as a popup with its large icon and an amount, and on claim either plays
 * the reward's chests or lets the HUD apply a currency response. Init stores the reward model and
 * clears any cached chest split. Show fills RewardImage and RewardMultiplier, then OnClaimClick
 * and Hide finish the flow, with Hide running the model's close callback. For chest and card pack
 * rewards, SplitChests turns the model's series of cumulative user snapshots into one
 * ChestParameters per chest by diffing each snapshot against the one before it, and queues a fake
 * response per chest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UIPro;
using Core.InitData;

public class GUIBuildDailyRewardsRewardPopup : GUIBasePopupWindow
{
	public GUIBuildDailyRewardsRewardPopup()
	{
	}

	public override void Show()
	{
		base.Show();
		UpdateView();
	}

	public override void Hide()
	{
		// The base hide runs first, and the close callback fires only while a model is set, so a
		// Hide after Dispose runs no callback.
		base.Hide();
		if (model != null && model.onCloseCallback != null)
		{
			model.onCloseCallback();
		}
	}

	public void Init(GUIBuildDailyRewardsReward newModel, GUIBuildDailyRewardsMenu newParent)
	{
		// splitChests is cleared so the next chest claim builds its split from this model rather
		// than reusing an earlier one.
		model = newModel;
		parent = newParent;
		splitChests = null;
	}

	public override void UpdateView()
	{
		// Init must run first, since every value here is read from model.
		RewardImage = GetBigSprite(model.dailyRewardsData.iconName, model.dailyRewardsData.rewardCategory);
		// Chest and card pack rewards show the bare multiplier as a count, while currency rewards
		// show the chest's maximum of that currency times the multiplier: goldMax 200 with
		// multiplier 3 shows "600".
		switch (model.dailyRewardsData.rewardCategory)
		{
		case RewardCategory.CardPack:
		case RewardCategory.Chest:
			RewardMultiplier = model.multiplier.ToString();
			break;
		case RewardCategory.Gold:
			RewardMultiplier = (PersistentSingleton<InitDataManager>.instance.ChestsDict[model.dailyRewardsData.chestId].goldMax * model.multiplier).ToString();
			break;
		case RewardCategory.Gems:
			RewardMultiplier = (PersistentSingleton<InitDataManager>.instance.ChestsDict[model.dailyRewardsData.chestId].gemsMax * model.multiplier).ToString();
			break;
		case RewardCategory.Tickets:
			RewardMultiplier = (PersistentSingleton<InitDataManager>.instance.ChestsDict[model.dailyRewardsData.chestId].ticketsMax * model.multiplier).ToString();
			break;
		default:
			Debug.LogError("Unknown RewardCategory: " + model.dailyRewardsData.rewardCategory);
			RewardMultiplier = "1";
			break;
		}
	}

	public void OnClaimClick()
	{
		RequestAndGlobalResponse request;
		// Chests are split and handed to the chest hall's chest group for display; currency
		// rewards take the first pending free-ticket response, or else a paid-ticket one, and pass
		// it to the HUD. Hide follows whichever branch ran.
		switch (model.dailyRewardsData.rewardCategory)
		{
		case RewardCategory.CardPack:
		case RewardCategory.Chest:
			// SplitChests must run before Initialize, which receives splitChests; with no chest
			// statuses it stays as Init left it.
			SplitChests();
			DestroyableSingleton<ChestAndHeroHall>.instance.backgroundEnvironment.SetActive(true);
			DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.Initialize(splitChests);
			DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.Show(null);
			break;
		case RewardCategory.Gold:
		case RewardCategory.Gems:
		case RewardCategory.Tickets:
			request = (PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(global::Core.Enums.RequestType.UseFreeTickets, true) ?? PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(global::Core.Enums.RequestType.UsePaidTickets, true));
			SingletonObservableBehaviour<PlayerHUD>.instance.HandleRGR(request, null, false);
			break;
		default:
			Debug.LogError("Unknown RewardCategory: " + model.dailyRewardsData.rewardCategory);
			request = (PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(global::Core.Enums.RequestType.UseFreeTickets, true) ?? PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(global::Core.Enums.RequestType.UsePaidTickets, true));
			if (request != null)
			{
				SingletonObservableBehaviour<PlayerHUD>.instance.HandleRGR(request, null, false);
			}
			break;
		}
		Hide();
	}

	public override void Dispose()
	{
		base.Dispose();
		model = null;
		parent = null;
	}

	/// <summary>
	/// Builds one ChestParameters per opened chest from cumulative snapshots in
	/// model.chestStatuses, each chest's rewards being its snapshot minus the one before. The
	/// second guard matters because the method inserts into model.chestStatuses, so a second run
	/// would add another baseline. Any exception is logged with its message and leaves splitChests
	/// as far as it got.
	/// </summary>
	private void SplitChests()
	{
		try
		{
			if (model.chestStatuses.Count <= 0)
			{
				return;
			}
			if (splitChests != null)
			{
				return;
			}
			// Index 0 becomes a baseline built from the user's backed-up totals and an empty card
			// list, so the first real chest is diffed against the state before the claim.
			model.chestStatuses.Insert(0, new ChestStatus
			{
				userCardExpChange = new ChestStatus.UserCardExpChangeStatus
				{
					codeNames = new List<string>(),
					exps = new List<float>()
				},
				userExp = new float?(model.userBackup.Experience),
				userGold = new float?(model.userBackup.Gold),
				userGems = new float?(model.userBackup.Gems),
				userDailyRewardsTickets = new int?(model.userBackup.DailyRewardsTickets)
			});
			// Slot 0 mirrors the baseline and is dropped after the loop; it keeps indexes aligned
			// with chestStatuses while diffing.
			splitChests = new ChestParameters[model.chestStatuses.Count];
			splitChests[0] = new ChestParameters();
			splitChests[0].Set(splitChests[0].ChestInitData, new List<ChestParameters.CardsToDisplayInfo>());
			for (int i = 1; i < splitChests.Length; i++)
			{
				splitChests[i] = new ChestParameters();
				splitChests[i].Set(splitChests[i].ChestInitData, new List<ChestParameters.CardsToDisplayInfo>());
				ChestStatus.UserCardExpChangeStatus previousCardsStatus = model.chestStatuses[i - 1].userCardExpChange;
				ChestStatus.UserCardExpChangeStatus currentCardsStatus = model.chestStatuses[i].userCardExpChange;
				// A missing card snapshot is logged and replaced by whichever side exists, and
				// that choice is written back into the model.
				if (previousCardsStatus == null || currentCardsStatus == null)
				{
					if (previousCardsStatus == null && currentCardsStatus == null)
					{
						Debug.LogError("SplitChests - previousCardsStatus and currentCardsStatus are null! Probably chest have no cards!");
					}
					else
					{
						Debug.LogError("SplitChests - " + ((previousCardsStatus == null) ? "previousCardsStatus " : "currentCardsStatus ") + "is null! Probably chest have no cards!");
					}
					// A chest without card data added no cards, so it carries the previous
					// snapshot forward and the next chest diffs against it.
					currentCardsStatus = currentCardsStatus ?? previousCardsStatus;
					model.chestStatuses[i].userCardExpChange = currentCardsStatus;
				}
				// Card lists grow with each chest, so only entries past the previous snapshot's
				// count are this chest's new cards: 3 cards before and 5 now shows entries 3 and
				// 4.
				for (int j = previousCardsStatus.codeNames.Count; j < currentCardsStatus.codeNames.Count; j++)
				{
					GameCard currentCard = PersistentSingleton<InitDataManager>.instance.FindGameCard(currentCardsStatus.codeNames[j], true);
					XpCardCostInitData cardCostInitData = PersistentSingleton<InitDataManager>.instance.XpCardCosts.Find((XpCardCostInitData x) => x.rarity == currentCard.rarity);
					// The card's exp is divided by its rarity's xpForBurn and floored: exp 250
					// with xpForBurn 100 gives 2.
					int rarity = Mathf.FloorToInt(currentCardsStatus.exps[j] / cardCostInitData.xpForBurn);
					splitChests[i].AddCardToDisplay(new ChestParameters.CardsToDisplayInfo(currentCard, rarity));
				}
				// Currency deltas treat a missing current value as unchanged and a missing
				// previous value as 0: gold 100 then 150 gives 50, 100 then null gives 0, null
				// then 40 gives 40. Values are truncated to int before subtracting.
				int moneyChange = (model.chestStatuses[i].userGold != null) ? ((int)model.chestStatuses[i].userGold.Value) : ((model.chestStatuses[i - 1].userGold != null) ? ((int)model.chestStatuses[i - 1].userGold.Value) : 0);
				moneyChange -= ((model.chestStatuses[i - 1].userGold != null) ? ((int)model.chestStatuses[i - 1].userGold.Value) : 0);
				int gemChange = (model.chestStatuses[i].userGems != null) ? ((int)model.chestStatuses[i].userGems.Value) : ((model.chestStatuses[i - 1].userGems != null) ? ((int)model.chestStatuses[i - 1].userGems.Value) : 0);
				gemChange -= ((model.chestStatuses[i - 1].userGems != null) ? ((int)model.chestStatuses[i - 1].userGems.Value) : 0);
				int expChange = (model.chestStatuses[i].userExp != null) ? ((int)model.chestStatuses[i].userExp.Value) : ((model.chestStatuses[i - 1].userExp != null) ? ((int)model.chestStatuses[i - 1].userExp.Value) : 0);
				expChange -= ((model.chestStatuses[i - 1].userExp != null) ? ((int)model.chestStatuses[i - 1].userExp.Value) : 0);
				int ticketsChange = (model.chestStatuses[i].userDailyRewardsTickets != null) ? model.chestStatuses[i].userDailyRewardsTickets.Value : 0;
				splitChests[i].Set(splitChests[i].ChestInitData, splitChests[i].CardsToDisplay, new int?(moneyChange), new int?(expChange), new int?(gemChange));
			}
			// Drops the baseline slot so splitChests[k] is the k-th chest opened.
			ChestParameters[] backup = splitChests;
			splitChests = new ChestParameters[model.chestStatuses.Count - 1];
			for (int k = 0; k < splitChests.Length; k++)
			{
				splitChests[k] = backup[k + 1];
			}
			// The pending ticket response, free first and then paid, is handled once, then one
			// fake chest response per chest is queued listing only positive exp, gold and gem
			// amounts. Each chest also receives the reward's chest init data here, so without a
			// pending response that is skipped as well.
			RequestAndGlobalResponse request = PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(global::Core.Enums.RequestType.UseFreeTickets, true);
			if (request == null)
			{
				request = PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.GetFirstRGROfRequestType(global::Core.Enums.RequestType.UsePaidTickets, true);
			}
			if (request != null)
			{
				PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.HandleRGR(request);
				for (int l = 0; l < splitChests.Length; l++)
				{
					List<global::Core.Enums.GlobalResponseType> fakeGlobalResponseTypes = new List<global::Core.Enums.GlobalResponseType>();
					List<int> fakeGlobalResponseValues = new List<int>();
					if (splitChests[l].ExpAmountToDisplay > 0)
					{
						fakeGlobalResponseTypes.Add(global::Core.Enums.GlobalResponseType.UserExp);
						fakeGlobalResponseValues.Add(splitChests[l].ExpAmountToDisplay);
					}
					if (splitChests[l].GoldAmountToDisplay > 0)
					{
						fakeGlobalResponseTypes.Add(global::Core.Enums.GlobalResponseType.UserGold);
						fakeGlobalResponseValues.Add(splitChests[l].GoldAmountToDisplay);
					}
					if (splitChests[l].GemAmountToDisplay > 0)
					{
						fakeGlobalResponseTypes.Add(global::Core.Enums.GlobalResponseType.UserGems);
						fakeGlobalResponseValues.Add(splitChests[l].GemAmountToDisplay);
					}
					splitChests[l].Set(PersistentSingleton<InitDataManager>.instance.ChestsDict[model.dailyRewardsData.chestId]);
					PersistentSingleton<RequestsAndGlobalResponsesManager>.instance.AddFakeRGR(global::Core.Enums.RequestType.FakeTicketChest, fakeGlobalResponseTypes.ToArray(), fakeGlobalResponseValues.ToArray());
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("SplitChests exception:\n" + ex.Message);
		}
	}

	/// <summary>
	/// Card packs append "_Big", chests prefix "Shop", tickets use one fixed sprite, and gold and
	/// gems lower the first letter and append "_Big", so "Gold" looks up "gold_Big".
	/// </summary>
	private Sprite GetBigSprite(string spriteName, RewardCategory rewardCategory)
	{
		switch (rewardCategory)
		{
		case RewardCategory.CardPack:
			return Singleton<GUIBuild>.instance.AssetList.GetSprite(spriteName + "_Big");
		case RewardCategory.Tickets:
			return Singleton<GUIBuild>.instance.AssetList.GetSprite("ShopTicketsPack_Big");
		case RewardCategory.Chest:
			return Singleton<GUIBuild>.instance.AssetList.GetSprite(string.Format("Shop{0}", spriteName));
		case RewardCategory.Gold:
		case RewardCategory.Gems:
			return Singleton<GUIBuild>.instance.AssetList.GetSprite(spriteName[0].ToString().ToLower() + spriteName.Substring(1) + "_Big");
		default:
			Debug.LogError("Unknown RewardCategory: " + rewardCategory);
			return null;
		}
	}

	/// <summary>
	/// Both bound properties call NotifyProperty on every set, even when the value is unchanged.
	/// </summary>
	public Sprite RewardImage
	{
		get
		{
			return rewardImage;
		}
		set
		{
			rewardImage = value;
			NotifyProperty("RewardImage", RewardImage);
		}
	}

	public string RewardMultiplier
	{
		get
		{
			return rewardMultiplier;
		}
		set
		{
			rewardMultiplier = value;
			NotifyProperty("RewardMultiplier", RewardMultiplier);
		}
	}

	/// <summary>
	/// Set by Init and cleared by Dispose; UpdateView, OnClaimClick and SplitChests dereference it,
	/// so Init must come before them.
	/// </summary>
	private GUIBuildDailyRewardsReward model;

	private GUIBuildDailyRewardsMenu parent;

	/// <summary>
	/// Cached chest split, one entry per opened chest; null until SplitChests builds it, and reset
	/// by Init.
	/// </summary>
	private ChestParameters[] splitChests;

	private Sprite rewardImage;

	private string rewardMultiplier;
}
