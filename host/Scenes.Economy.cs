// The economy's scene parts (chests, shop, rewards): what the code reads in the common GUI, the map scenes and the
// chest hall for them, bare.
using System;
using System.Collections.Generic;
using Core.Enums;
using Assets.Scripts.Utilities.Tutorial2;
using Core.InitData;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		static partial void EconomyParts(string scene, List<GameObject> roots)
		{
			if (scene == MainScene.Name)
			{
				// The font materials of the rarities, one a rarity.
				GUIManager gui = roots.Find(r => r.GetComponent<GUIManager>() != null).GetComponent<GUIManager>();
				gui.rarityMaterials = RarityMaterials();
			}
			else if (scene == GUICommonScene)
			{
				ChestSlotLabels(roots[0].GetComponent<GUICommon>().chestSlotManager);
				GUICommon common = roots[0].GetComponent<GUICommon>();
				// The chest opening's summary lists the chest's cards.
				// Its cards show themselves one by one.
				SceneObjects.Add<Animator>(ListTemplate(common.chestOpeningSummary.bonusCardsListPH, SceneName.Common, common.AssetList, AssetType.ChestOpeningSummaryCard, typeof(GUICommonChestOpeningSummaryCard), typeof(GUICardBase)));
				ListTemplate(common.chestOpeningSummary.guarantedCardsListPH, SceneName.Common, common.AssetList, AssetType.ChestOpeningSummaryCard, typeof(GUICommonChestOpeningSummaryCard), typeof(GUICardBase));
				// The flash over an evolving card in the chest's card info runs on its image.
				foreach (EvolveFlashEffectController flash in roots[0].GetComponentsInChildren<EvolveFlashEffectController>(true))
				{
					SceneObjects.Add<UnityEngine.UI.Image>(flash.gameObject);
				}
			}
			else if (scene == "MapDefend" || scene == "MapAttack")
			{
				// The first chest slot of a base is the one the free chest lands in.
				UserChestBaseView chestBase = roots.Find(r => r.GetComponent<UserChestBaseView>() != null).GetComponent<UserChestBaseView>();
				chestBase.ChestSlots[0].freeChestSlot = true;
				GUIBuild gui = roots.Find(r => r.GetComponent<GUIBuild>() != null)?.GetComponent<GUIBuild>();
				if (gui != null)
				{
					// The chest open window's picture of a chest, one a rarity.
					gui.chestImage = new Sprite[Enum.GetValues(typeof(Rarity)).Length];
					// The economy's windows over the base, shown once nothing covers it.
					GUIBuildPaymentPopups payment = gui.paymentPopups;
					foreach (GUIBasePopupWindow window in new GUIBasePopupWindow[] { gui.ChestOpenWindow, gui.StarChestWindow, gui.levelUpWindow, gui.arenaChangedWindow,
						payment.specialOfferWindow, payment.shopConfirmationWindow, payment.shopChestConfirmationWindow, payment.missingResourcesWindow, payment.missingGoldWindow })
					{
						SceneObjects.Set(window, "popupTargetView", PopupTargetView.GUIBuild);
					}
					// The special offer window shows an offered card.
					SceneObjects.Wire(SceneObjects.ChildWith<GUICardBase>(payment.specialOfferWindow.gameObject, "Card").gameObject);
					// The star chest's offer shows only when there is one.
					gui.StarChestWindow.transform.Find("panel").gameObject.SetActive(false);
					Shop(gui);
					// The achievements menu lists a panel an achievement.
					ListTemplate(gui.MainMenuController.GetComponentInChildren<GUIBuildAchievementMenu>(true).GetComponentInChildren<UIPro.ProListHelper>(true), SceneName.Build, gui.AssetList, AssetType.AchievementPanel, typeof(GUIBuildAchievementPanel));
					DailyRewards(gui);
					// The tier-spending menu lists a panel a tier.
					ListTemplate(gui.MainMenuController.GetComponentInChildren<GUIBuildTierSpendingMenu>(true).rewardPanelsPLH, SceneName.Build, gui.AssetList, AssetType.TierSpendingMenuRewardPanelPrefab, typeof(GUIBuildTierSpendingMenuRewardPanel));
					// The main menu's buttons of the running offers.
					GameObject promotions = SceneObjects.Child(gui.MainMenuController.GetComponentInChildren<GUIBuildMainMenu>(true).gameObject, "PromotionsButtons");
					SceneObjects.Add<GUIBuildPromotionsButtons>(promotions);
					SceneObjects.Wire(promotions);
				}
			}
			else if (scene == ChestAndHeroHallScene)
			{
				// A card that comes out of an opened chest: a holder whose child is the card's slot.
				ChestGroup chests = roots[0].GetComponent<ChestAndHeroHall>().chestGroup;
				// The slot is drawn with its card's picture and goes to the deck in half a second, at whose end it is done.
				CardSlot slot = SceneObjects.ChildWith<CardSlot>(chests.cardSet.cardSlotPrefab, "CardSlot");
				SceneObjects.Add<MeshRenderer>(slot.gameObject);
				SceneObjects.Add<Animator>(slot.gameObject).runtimeAnimatorController = Animations(Clip("ToDeck", 0.5f, Event("ToDeckDone", 0.5f)));
				SceneObjects.Wire(chests.cardSet.cardSlotPrefab);
				// The chest's effects, deeper than the hall's wiring reaches.
				SceneObjects.Wire(chests.chest.gameObject);
				// The count of cards left shows on the chest.
				foreach (ChestUI3DNumberCollection numbers in chests.GetComponentsInChildren<ChestUI3DNumberCollection>(true))
				{
					SceneObjects.ChildWith<TMPro.TextMeshPro>(numbers.textNumberContainer.gameObject, "Number");
				}
			}
		}

		static readonly Dictionary<ShopCategoryType, Type> shopCategories = new Dictionary<ShopCategoryType, Type>
		{
			{ ShopCategoryType.Chests, typeof(ShopChestsCategoryViewModel) },
			{ ShopCategoryType.Heroes, typeof(ShopHeroesCategoryViewModel) },
			{ ShopCategoryType.Resources, typeof(ShopResourcesCategoryViewModel) },
			{ ShopCategoryType.Cards, typeof(ShopCardsCategoryViewModel) },
			{ ShopCategoryType.Other, typeof(ShopOtherCategoryViewModel) },
		};

		/// <summary>
		/// The shop: its category tabs (each a submenu of the categories' controller, which starts on the chests, with
		/// its tab button), the shop item prefabs its lists are made of, and the merchant, who stands in the
		/// shopkeeper's place with his animations and is drawn by his camera into a texture.
		/// </summary>
		static void Shop(GUIBuild gui)
		{
			GUIBuildShopMenu shop = gui.MainMenuController.GetComponentInChildren<GUIBuildShopMenu>(true);
			GUIBuildShopCategories categories = shop.shopCategoriesContainer;
			UnityEngine.Object.DestroyImmediate(categories.StartMenu.gameObject);
			List<StatesHelperProButton> tabs = new List<StatesHelperProButton>();
			foreach (KeyValuePair<ShopCategoryType, Type> category in shopCategories)
			{
				ShopCategoryViewModel model = (ShopCategoryViewModel)SceneObjects.Add(SceneObjects.Child(categories.gameObject, category.Value.Name), category.Value);
				model.categoryType = category.Key;
				SceneObjects.Wire(model.gameObject);
				if (category.Key == ShopCategoryType.Chests)
				{
					categories.StartMenu = model;
				}
				tabs.Add(SceneObjects.ChildWith<StatesHelperProButton>(shop.tabsGroup.gameObject, category.Key + "Tab"));
			}
			shop.tabsGroup.buttons = tabs.ToArray();

			GameObject prefabs = Templates(gui.AssetList);
			foreach (string prefab in new[] { "ChestShopItemPrefab", "ResourceShopItemPrefab", "CardShopItemPrefab", "OtherShopItemPrefab" })
			{
				gui.AssetList.prefabs.Add(SceneObjects.Child(prefabs, prefab));
			}

			GUIBuildShopCharacterController merchant = shop.shopperController;
			// The shopkeeper's place is beside the menus, where the special offer window finds him while the shop is closed.
			shop.shopkeeperContainer.SetParent(gui.transform, false);
			merchant.transform.SetParent(shop.shopkeeperContainer, false);
			GameObject merchantModel = SceneObjects.ChildWith<GUIBuildShopperCharacterAnimHelper>(merchant.shopperChatacterRoot.gameObject, "GoblinMerchant").gameObject;
			SceneObjects.ChildWith<Animator>(merchantModel, "Model");
			SceneObjects.ChildWith<ShopperCharacterAnimationRandomizer>(merchantModel, "Randomizer");
			merchant.shopperCamera.targetTexture = new RenderTexture(256, 256, 16);
			SceneObjects.Add<Animator>(merchant.speechBubble.gameObject);
		}

		/// <summary>
		/// The daily rewards menu: a tile a day's reward and a panel a friends' bonus; the wheel's highlight runs round
		/// the tiles for a second speeding up to ten a second, a second at that speed until it is five tiles before the
		/// reward, then slows down over five tiles in a second; the reward's popup shows over the base.
		/// </summary>
		static void DailyRewards(GUIBuild gui)
		{
			GUIBuildDailyRewardsMenu daily = gui.MainMenuController.GetComponentInChildren<GUIBuildDailyRewardsMenu>(true);
			ListTemplate(daily.dailyRewardsPLH, SceneName.Build, gui.AssetList, AssetType.DailyRewardPrefab, typeof(GUIBuildDailyRewardsDailyRewardPanel));
			ListTemplate(daily.friendRewardsPLH, SceneName.Build, gui.AssetList, AssetType.RewardFriendInfoPrefab, typeof(GUIBuildDailyRewardsFriendRewardInfoPanel));
			daily.spinAnimFirstStateTimeAndSpeed = new Vector2(1f, 10f);
			daily.spinAnimFirstStateCurve = AnimationCurve.Linear(0f, 0.1f, 1f, 1f);
			daily.spinAnimSecondStateTimeAndSpeed = new Vector2(1f, 10f);
			daily.spinAnimSecondStateCurve = AnimationCurve.Constant(0f, 1f, 1f);
			daily.spinAnimThirdStateTimeAndTicks = new Vector2(1f, 5f);
			daily.spinAnimThirdStateCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
			SceneObjects.Set(daily.rewardPopup, "popupTargetView", PopupTargetView.GUIBuild);
		}

		/// <summary>
		/// A chest's skin (Prefabs): the pointer over it bobs at the speed its state sets, in a tinted material; on the
		/// base it stands, and showing a reward it opens in a second, a card coming out of it.
		/// </summary>
		internal static void ChestSkin(UserChestSkin skin)
		{
			SceneObjects.Add<OscilateMoveOverTime>(skin.clickMePointer);
			SceneObjects.Add<MeshRenderer>(skin.clickMePointer);
			skin.animationSettings.chestOnBaseController = Animations(Clip("Idle", 1f));
			skin.animationSettings.chestWithRewardController = Animations(Clip("Idle", 1f), Clip("Close", 0.5f, Event("OnCardOutOfScreenStart", 0f), Event("OnCardOutOfScreenEnd", 0.5f)),
				Clip("Open", 1f, Event("OnCardOutOfChestStart", 0f), Event("OnCardHalfRotation", 0.5f), Event("OnCardOutOfChestEnd", 1f)));
		}

		/// <summary>
		/// A list's panel template: a prefab with the element's script in the scene's AssetList, named after the script,
		/// which the list's helper names, with a child for each script the element looks up in its children.
		/// </summary>
		static GameObject ListTemplate(UIPro.ProListHelper helper, SceneName scene, AssetList assets, AssetType assetType, Type element, params Type[] children)
		{
			helper.scene = scene;
			helper.prefabName = element.Name;
			helper.assetType = assetType;
			GameObject present = assets.prefabs.Find(prefab => prefab.name == element.Name);
			if (present != null)
			{
				return present;
			}
			GameObject template = SceneObjects.Child(Templates(assets), element.Name);
			SceneObjects.Add(template, element);
			foreach (Type child in children)
			{
				SceneObjects.Add(SceneObjects.Child(template, child.Name), child);
			}
			SceneObjects.Wire(template);
			assets.prefabs.Add(template);
			return template;
		}

		/// <summary>
		/// The inactive holder of the templates beside an AssetList.
		/// </summary>
		static GameObject Templates(AssetList assets)
		{
			Transform holder = assets.transform.Find("__prefabs");
			if (holder != null)
			{
				return holder.gameObject;
			}
			GameObject templates = SceneObjects.Child(assets.gameObject, "__prefabs");
			templates.SetActive(false);
			return templates;
		}

		static Material[] RarityMaterials()
		{
			Material[] materials = new Material[Enum.GetValues(typeof(Rarity)).Length];
			for (int i = 0; i < materials.Length; i++)
			{
				materials[i] = new Material(Shader.Find("Standard"));
			}
			return materials;
		}

		/// <summary>
		/// The labels over the chest slots: one group a slot.
		/// </summary>
		static void ChestSlotLabels(GUIChestSlotManager manager)
		{
			GUIBuildChestSlotSimpleGroup[] groups = new GUIBuildChestSlotSimpleGroup[ChestInitData.maxChestCount];
			groups[0] = manager.simpleGroups[0];
			for (int i = 1; i < groups.Length; i++)
			{
				groups[i] = SceneObjects.ChildWith<GUIBuildChestSlotSimpleGroup>(manager.gameObject, "ChestSlotGroup" + (i + 1));
				SceneObjects.Wire(groups[i].gameObject);
			}
			manager.simpleGroups = groups;
		}
	}
}
