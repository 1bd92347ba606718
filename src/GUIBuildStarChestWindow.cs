/*
 * Runs the star-chest reward flow: a coroutine decides whether to show the offer panel, and a
 * click sends the open request to the backend. When the panel is offered, the coroutine creates a
 * new chestParameters and sets the chest art. A click subscribes four GlobalResponse handlers
 * before the request so that gold, exp, gem and card changes reported in reply are added to that
 * same chestParameters. A throbber waits for the reply. OnResponeDone then unsubscribes, hides the
 * panel and, on success only, shows the chest group with the collected rewards.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUIBuildStarChestWindow : GUIBasePopupWindow {
	[SerializeField]
	private GameObject panel;

    private Sprite imageSprite;

    private ChestParameters chestParameters;
	
    /// <summary>
    /// Raised to the highest card rarity (as an int) reported while the request is pending.
    /// </summary>
    private int highestRarity;

	// Properties
	public Sprite ImageSprite {
		get { return this.imageSprite; }
		// Setting the sprite also notifies bound views, so assign through the property rather than
		// the field.
		set { this.imageSprite = value; this.NotifyProperty("ImageSprite", this.imageSprite); }
	}

    // Methods
    public void OpenNowOnClick()
    {
        float startTime = Time.time;
        // Subscribed before the request is sent so that no reward change reported in reply is
        // missed; OnResponeDone removes all four handlers.
        GlobalResponse.onUserGoldChange += OnUserGoldChange;
        GlobalResponse.onUserExpChange += OnUserExpChange;
        GlobalResponse.onUserCardExpChange += OnUserCardExpChange;
        GlobalResponse.onUserGemsChange += OnUserGemsChange;
        // 0 means no reply yet, 1 means success, 2 means failure.
        int response = 0;

        PersistentSingleton<BackendServices>.instance.OpenStarChest(() =>
        {
            Debug.Log("RequestStarChest succeeded");
            response = 1;
        }, () =>
        {
            Debug.LogError("RequestStarChest failed");
            response = 2;
        });

        // Continues once 5 seconds pass, or once a reply has arrived and at least 2 seconds have
        // passed. A reply at 0.5s proceeds at 2s, a reply at 3s proceeds at once, and no reply
        // proceeds at 5s with response 0.
        LoadingThrobber.instance.WaitFor(() => startTime + 5f < Time.time || response != 0 && startTime + 2f < Time.time, () =>
        {
            OnResponeDone(response);
        }, true);
    }

    internal void InitAndTryOpenStarChest()
    {

        StartCoroutine(this.WaitForGameplayManager());
    }
	
	void OnResponeDone(int response) {
        // Unsubscribing here stops later currency or card changes from altering chestParameters
        // after this request.
        GlobalResponse.onUserGoldChange -= OnUserGoldChange;
        GlobalResponse.onUserExpChange -= OnUserExpChange;
        GlobalResponse.onUserCardExpChange -= OnUserCardExpChange;
        GlobalResponse.onUserGemsChange -= OnUserGemsChange;

        panel.SetActive(false);
		// A failure or a timeout only hides the panel; only a success shows the chest with the
		// collected rewards.
		if (response == 1) {
            DestroyableSingleton<ChestAndHeroHall>.instance.backgroundEnvironment.SetActive(true);
            DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.Initialize(chestParameters, false);

			DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.Show();
		}
	}

    private IEnumerator WaitForGameplayManager()
    {
        WaitForSeconds w = new WaitForSeconds(0.1f);
        // Polls every 0.1 seconds until the gameplay manager exists and then until its GameSetup
        // exists.
        while (DestroyableSingleton<global::Core.GameplayManager>.instance == null)
        {
            yield return w;
        }
        while (DestroyableSingleton<global::Core.GameplayManager>.instance.GameSetup == null)
        {
            yield return w;
        }

        if (DestroyableSingleton<global::Core.GameplayManager>.instance.GameSetup.gameMode == Core.Enums.GameMode.Tutorial)
        {
            // In the tutorial the coroutine exits before chestParameters is replaced, so no panel
            // is offered.
            yield break;
        }

        this.chestParameters = new ChestParameters();

        // The panel appears only with at least 10 stars, a last-open date that parses, and more
        // than 24 hours since that date; if the date does not parse, nothing is shown.
        if (User.LocalUser.StarsForChest >= 10)
        {
            DateTime? lastStarChestOpenDate = User.LocalUser.LastStarChestOpenDate.ParseToUTCTime();
            if (lastStarChestOpenDate.HasValue)
            {
                if (TimeManager.CurrentUTCTime.Subtract(lastStarChestOpenDate.Value).TotalHours > 24)
                {
                    panel.SetActive(true);
                    Core.InitData.ArenaInitData arena = User.LocalUser.GetCurrentArena();
                    Core.InitData.ChestInitData chestInitData = PersistentSingleton<Core.InitData.InitDataManager>.instance.Chests.Find(x => x.chestCodeName == arena.starPointsChestCodeName);
                    // The sprite name uses the level of the arena whose star chest matches; for
                    // arena level 3 it is "ShopChestArena3_c".
                    this.ImageSprite = Singleton<GUIBuild>.instance.AssetList.GetSprite(string.Format("ShopChestArena{0}_c", PersistentSingleton<Core.InitData.InitDataManager>.instance.Arenas.Find(x => x.starPointsChestCodeName == chestInitData.chestCodeName).level), AssetType.ShopChestImage);
                    // Starts with an empty card list; cards reported during the request are added
                    // by OnUserCardExpChange.
                    this.chestParameters.Set(chestInitData, new System.Collections.Generic.List<ChestParameters.CardsToDisplayInfo>());
                }
            }
        }
    }

    void OnUserCardExpChange(string cardCodeName, int exp)
    {
        GameCard gc = PersistentSingleton<Core.InitData.InitDataManager>.instance.FindGameCard(cardCodeName);
        Core.InitData.XpCardCostInitData xPCost = PersistentSingleton<Core.InitData.InitDataManager>.instance.XpCardCosts.Find(x => x.rarity == gc.rarity);
        // The exp is turned into a card count by whole burns at that rarity; exp 250 with
        // xpForBurn 100 gives 2.
        int value = Mathf.FloorToInt((float)exp / xPCost.xpForBurn);
        if ((int)gc.rarity > highestRarity)
        {
            highestRarity = (int)gc.rarity;
        }

        // Appends to the existing card list, or creates a one-card list when none exists yet.
        if (this.chestParameters.CardsToDisplay != null)
        {
            this.chestParameters.AddCardToDisplay(new ChestParameters.CardsToDisplayInfo(gc, value));
        }
        else
        {
            this.chestParameters.Set(new System.Collections.Generic.List<ChestParameters.CardsToDisplayInfo> { new ChestParameters.CardsToDisplayInfo(gc, value) });
        }
    }

    /// <summary>
    /// Each handler stores the change, not the new total; gold going from 500 to 650 stores 150.
    /// </summary>
    void OnUserExpChange(int oldValue, int newValue) { this.chestParameters.Set(exp: newValue - oldValue); }
    void OnUserGoldChange(int value, int oldValue) { this.chestParameters.Set(gold: value - oldValue); }
    void OnUserGemsChange(int value, int oldValue) { this.chestParameters.Set(gem: value - oldValue); }
}
