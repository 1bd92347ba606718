// What the meta part of the game reads in the scenes and in its prefabs: in the first scene, the performance analytics
// manager; in the common GUI, the bug reporter's window with its report's fields and send button; in the base's GUI,
// the news popup's page dots, its news tiles and the page-turning animator of its news panel, the card window's evolve
// button; the tutorial's canvases (the GUI and world decorators that register with TutorialDecorator, the tutor's
// dialog with its place holders); the album's and the deck builder's cards and buttons the tutorial finds by their path
// (each card's binding context holds it, and its buttons call the card's commands), and the battle menu's multiplayer
// button and the choose-player menu's attack button on the way to its versus battle; in the battle, the camera's view
// of the battlefield and what the tutorial finds in the battle's GUI by its path (the hero's health bar, the mana
// globe, the victory's claim button) or by the card a button shows (the hand's cards and the hero's card).
using System;
using System.Collections.Generic;
using Assets.Scripts.Utilities.Tutorial2;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// The news popup shows five news a page, with a dot for each page.
		/// </summary>
		const int NewsButtons = 5;
		const int NewsPageDots = 3;

		static partial void MetaParts(string scene, List<GameObject> roots)
		{
			if (scene == MainScene.Name)
			{
				// The game's performance figures and events for Game Analytics.
				GameObject performance = SceneObjects.Root(nameof(PerformanceAnalyticsManager));
				SceneObjects.Add<PerformanceAnalyticsManager>(performance);
				SceneObjects.Wire(performance);
				roots.Add(performance);
			}
			else if (scene == GUICommonScene)
			{
				// The bug reporter, opened over any screen: its report's title and description fields, bound to the
				// report the window holds (they show a new report's texts and write what is typed into it), and its send
				// button.
				BugReporterWindow reporter = SceneObjects.ChildWith<BugReporterWindow>(roots[0], nameof(BugReporterWindow));
				SceneObjects.Wire(reporter.gameObject);
				TMPro.TMP_InputField title = SceneObjects.ChildWith<TMPro.TMP_InputField>(Path(reporter.gameObject, "Panel"), "Title");
				title.onValueChanged.AddListener(text => reporter.Report.Tittle = text);
				TMPro.TMP_InputField description = SceneObjects.ChildWith<TMPro.TMP_InputField>(Path(reporter.gameObject, "Panel"), "Description");
				description.lineType = TMPro.TMP_InputField.LineType.MultiLineNewline;
				description.onValueChanged.AddListener(text => reporter.Report.Descrption = text);
				reporter.PropertyChanged += (member, value) =>
				{
					if (member == "Report" && value != null)
					{
						title.text = reporter.Report.Tittle;
						description.text = reporter.Report.Descrption;
					}
				};
				Button(Path(reporter.gameObject, "Panel/SendButton"), reporter.SendReport);
			}
			if (scene == "MapDefend")
			{
				GUIBuild build = roots.Find(root => root.GetComponent<GUIBuild>() != null).GetComponent<GUIBuild>();
				NewsPopup(build.newsPopup);
				BaseGUIPaths(build);
				TutorialAlbumAndDecks(build);
				TutorialHeroAndPvp(build);
			}
			else if (scene == "MapAttack")
			{
				// The battle's camera looks down on the map from behind its path, so that the battlefield is on screen.
				Transform camera = roots.Find(root => root.name == "CameraContainer").transform.GetChild(0);
				camera.localPosition = new Vector3(0f, 20f, -20f);
				camera.localRotation = Quaternion.Euler(45f, 0f, 0f);
				BattleHUD(roots.Find(root => root.GetComponent<GUIGameplayLoader>() != null).GetComponent<GUIGameplayLoader>().gui.GetComponent<GUIGameplay>());
			}
			TutorialGuardianAndTower(scene, roots);
		}

		/// <summary>
		/// The base's GUI as the tutorial finds it by path: the menus on the back canvas (the main menu with its bottom
		/// and top buttons, the battle menu's campaign button), and the mission window on the campaign menu's front
		/// canvas with its attack button.
		/// </summary>
		static void BaseGUIPaths(GUIBuild build)
		{
			build.backcanvas.name = "BackCanvas";
			GUIBuildMainMenuController menus = build.MainMenuController;
			menus.name = "MainMenus";
			menus.transform.SetParent(build.backcanvas.transform, false);
			GUIBuildMainMenu main = build.MainMenuController.GetComponentInChildren<GUIBuildMainMenu>(true);
			main.name = "MainMenu";
			Button(Path(main.gameObject, "BottomButtons/War"), main.WarButtonOnClick);
			Button(Path(main.gameObject, "BottomButtons/Chests"), main.OnChestsButtonClick);
			Button(Path(main.gameObject, "BottomButtons/Cards"), main.CardsButtonOnClick);
			Button(Path(main.gameObject, "BottomButtons/Storage"), main.StorageButtonOnClick);
			Button(Path(main.gameObject, "TopButtons/RightPanelButtons/AchievementsButton"), main.OnAchievementsButtonClick);

			GUIBuildBattleMenu battle = menus.GetComponentInChildren<GUIBuildBattleMenu>(true);
			Button(Path(battle.campaignInfo.gameObject, "CampaignMap/CampaignButton"), battle.campaignInfo.OnPlayCampaignClick);

			// The campaign's and the choose-player menu's front parts on the front canvas of the campaign's menus.
			build.frontCanvas.name = "CampaignMenuFrontCanvas";
			Transform front = Path(build.frontCanvas.gameObject, "Panel00 (2)").transform;
			build.frontCanvas.campaignMap.name = "CampaignMenuFront";
			build.frontCanvas.campaignMap.SetParent(front, false);
			build.frontCanvas.choosePlayerMenu.name = "ChoosePlayerMenuFront";
			build.frontCanvas.choosePlayerMenu.SetParent(front, false);
			GUIBuildCampaignMissionWindow mission = menus.GetComponentInChildren<GUIBuildCampaignMenu>(true).missionWindow;
			mission.name = "MissionWindow";
			mission.transform.SetParent(build.frontCanvas.campaignMap, false);
			Button(Path(mission.gameObject, "AttackButton"), mission.OnAttackClick);

			// The windows and popups on the GUI's front canvas, with the buttons the tutorial presses.
			GameObject windows = Path(build.gameObject, "FrontCanvas");
			Window(windows, build.ChestOpenWindow, "ChestOpenWindow");
			Button(Path(build.ChestOpenWindow.gameObject, "Panel/ButtonOpen"), build.ChestOpenWindow.OpenOnClick);
			Button(Path(build.ChestOpenWindow.gameObject, "Panel/ButtonSpeedUp"), build.ChestOpenWindow.SpeedUpOnClick);
			Window(windows, build.levelUpWindow, "LevelUpWindow");
			Button(Path(build.levelUpWindow.gameObject, "Panel/OkButton"), build.levelUpWindow.OnOKButtonClick);
			Window(windows, build.CardPreviewAndUpgradeWindows, "CardPreviewAndUpgrade");
			GUIBuildCardInfoEvolveCompareCardPurchase evolve = build.CardPreviewAndUpgradeWindows.cardInfoEvolveCompareCardPurchase;
			evolve.name = "CardInfoEvolveCompare";
			// The evolve button, bound to the window: it reacts while the window's IsEvolveButtonEnabled holds.
			SceneObjects.Set(SceneObjects.Add<Foundation.Databinding.BindingContext>(evolve.gameObject), "viewModel", evolve);
			GameObject evolveButton = Path(evolve.gameObject, "Stats/Buttons/EvolveButton");
			Bound(evolveButton, "OnUpgradeClick");
			evolveButton.GetComponent<Foundation.Databinding.InteractableElementBinder>().InteractableBinding.MemberName = "IsEvolveButtonEnabled";
			Window(windows, build.dragonEvolveWindow, "DragonEvolveWindow");
			Button(Path(build.dragonEvolveWindow.gameObject, "Content/ButtonPrefab"), build.dragonEvolveWindow.OnOkClicked);
			Window(windows, build.ftueChestOpeningClaimChestPopup, "FTUEChestOpeningClaimChestPopup");
			Button(Path(build.ftueChestOpeningClaimChestPopup.gameObject, "Panel/ClaimButton"), build.ftueChestOpeningClaimChestPopup.Hide);
			Window(windows, build.BuildViewButtons, "BuildViewButtons_FollowingButtons");
			Button(Path(build.BuildViewButtons.gameObject, "ConfirmButton"), build.BuildViewButtons.OnConfirm);
		}

		static void Window(GameObject canvas, Component window, string name)
		{
			window.name = name;
			window.transform.SetParent(canvas.transform, false);
		}

		/// <summary>
		/// The object at the path below the parent, made where it is missing.
		/// </summary>
		static GameObject Path(GameObject parent, string path)
		{
			foreach (string name in path.Split('/'))
			{
				Transform child = parent.transform.Find(name);
				parent = child != null ? child.gameObject : SceneObjects.Child(parent, name);
			}
			return parent;
		}

		/// <summary>
		/// The battle's HUD on the GUI's canvas, under its root: the health bars at the top (the hero's bar among them) and
		/// the mana globe at the bottom, where the tutorial points at them. Each card of the hand, and the hero's card
		/// beside it, is a button over the card it shows (its binding context holds the card).
		/// </summary>
		static void BattleHUD(GUIGameplay gui)
		{
			gui.canvas.name = "Canvas";
			GUIGameplayHUD hud = gui.HUD;
			Transform root = SceneObjects.Child(gui.canvas.gameObject, "Root").transform;
			hud.transform.SetParent(root, false);
			hud.healthBars.name = "HealthBars";
			hud.healthBars.transform.SetParent(SceneObjects.Child(hud.gameObject, "TopPart").transform, false);
			hud.healthBars.transform.Find("heroBarParentRect").name = "HeroHealthBar";
			hud.manaPanel.name = "Mana";
			hud.manaPanel.transform.SetParent(SceneObjects.Child(hud.gameObject, "BottomPart").transform, false);

			// The victory panel over the HUD, whose campaign part claims the chest with its claim button.
			gui.victoryPanel.name = "VictoryPanel";
			gui.victoryPanel.transform.SetParent(root, false);
			gui.victoryPanel.campaignPanel.name = "Campaign";
			GameObject claim = SceneObjects.Child(SceneObjects.Child(gui.victoryPanel.campaignPanel.gameObject, "DoneBUtton"), "claimButtonC");
			Button(claim, gui.victoryPanel.campaignPanel.OnClaimButtonClick);

			GUIGameplayHUDSkills skills = hud.HUDSkills;
			SceneObjects.Add<Animator>(skills.heroSkillSlot.gameObject);
			SceneObjects.Wire(SceneObjects.ChildWith<GUICardBase>(skills.heroSkillSlot.gameObject, "Card").gameObject);
			foreach (GUIGameplayHUDSkillAnimHelper slot in new List<GUIGameplayHUDSkillAnimHelper>(skills.cardSlots) { skills.heroSkillSlot })
			{
				SceneObjects.Add<Foundation.Databinding.BindingContext>(slot.gameObject).DataType = typeof(GUIGameplayHUDSkill);
				Button(slot.gameObject, () => slot.Skill.SkillButtonOnClick());
			}
		}

		/// <summary>
		/// A button of the GUI as the scene binds it: the element a tap lands on, whose click calls the handler.
		/// </summary>
		static void Button(GameObject button, UnityEngine.Events.UnityAction handler)
		{
			SceneObjects.Add<UIPro.InteractableElement>(button);
			SceneObjects.Add<UnityEngine.UI.Button>(button).onClick.AddListener(handler);
		}

		/// <summary>
		/// The news popup, shown over the base's GUI: the news panel (its animator turns the pages: the next or previous
		/// page slides in and, half-way, the panel shows its news; its renderer group is refreshed as they turn) with its
		/// buttons, each a tile whose tap calls its OnButtonClick, and the page dots, each with its animator.
		/// </summary>
		static void NewsPopup(GUIBuildNewsPopup popup)
		{
			SceneObjects.Set(popup, "popupTargetView", PopupTargetView.GUIBuild);
			GameObject panel = popup.newsPanel.gameObject;
			SceneObjects.Add<Animator>(panel).runtimeAnimatorController = Animations(
				Clip("ShowNext", 0.3f, Event("MiddleOfChangingPanelAnimation", 0.15f)), Clip("ShowPrevious", 0.3f, Event("MiddleOfChangingPanelAnimation", 0.15f)));
			SceneObjects.Add<StateBackToIdle>(panel);
			SceneObjects.Add<CanvasRendererGroup>(panel);
			for (int i = 0; i < NewsButtons; i++)
			{
				GUIBuildNewsPopupNewsPanelNewsButton button = SceneObjects.ChildWith<GUIBuildNewsPopupNewsPanelNewsButton>(panel, "NewsButton" + (i + 1));
				button.buttonInteractableElement = SceneObjects.Add<UIPro.InteractableElement>(button.gameObject);
				SceneObjects.Wire(button.gameObject);
				SceneObjects.Set(SceneObjects.Add<Foundation.Databinding.BindingContext>(button.gameObject), "viewModel", button);
				Bound(button.gameObject, "OnButtonClick");
			}
			for (int i = 0; i < NewsPageDots; i++)
			{
				GUIBuildNewsPopupDotIndicatorsPanelDotIndicator dot = SceneObjects.ChildWith<GUIBuildNewsPopupDotIndicatorsPanelDotIndicator>(popup.dotIndicatorsPanel.gameObject, "Dot" + (i + 1));
				SceneObjects.Add<Animator>(dot.gameObject);
				SceneObjects.Wire(dot.gameObject);
			}
		}

		/// <summary>
		/// The tutorial's canvases: on the canvas, the GUI decorator (the blend, the pointers, the first-time hints' reward
		/// popup) and the world decorator; the tutor's dialog with a place holder for each of the tutor's positions, each
		/// with a slot for each of the dialog's positions.
		/// </summary>
		internal static void TutorialCanvases(GameObject template)
		{
			SceneObjects.Add<RectTransform>(template);
			SceneObjects.Add<Canvas>(template);
			UIDecoratorController gui = SceneObjects.Add<UIDecoratorController>(template);
			gui.finger = Pointer(template, "Finger");
			gui.arrow = Pointer(template, "Arrow");
			gui.circle = Pointer(template, "Circle");
			GUICirclePointerController circle = SceneObjects.Add<GUICirclePointerController>(gui.circle.gameObject);
			circle.circleImage = SceneObjects.ChildWith<UIPro.ProImage>(gui.circle.gameObject, "CircleImage");
			SceneObjects.Add<WorldDecoratorController>(template);

			gui.backgroundDarkBlend = SceneObjects.ChildWith<UnityEngine.UI.RawImage>(template, "BackgroundDarkBlend");
			// Hidden until the tutorial shows them: the blend, the pointers, the tutor's dialog and its arrow.
			gui.backgroundDarkBlend.gameObject.SetActive(false);
			gui.finger.gameObject.SetActive(false);
			gui.arrow.gameObject.SetActive(false);
			gui.circle.gameObject.SetActive(false);

			TutorialTutor3DController tutor = SceneObjects.Add<TutorialTutor3DController>(template);
			tutor.dialog = SceneObjects.ChildWith<RectTransform>(template, "Dialog");
			tutor.dialog.gameObject.SetActive(false);
			tutor.tutorialArrow = SceneObjects.Child(template, "TutorialArrow");
			tutor.tutorialArrow.SetActive(false);
			foreach (TutorPositionSet position in Enum.GetValues(typeof(TutorPositionSet)))
			{
				TutorUIPlaceHolder holder = SceneObjects.ChildWith<TutorUIPlaceHolder>(template, "TutorPlaceHolder" + position);
				holder.positionSet = position;
				Array dialogPositions = Enum.GetValues(typeof(TutorDialogPredefinedPos));
				holder.dialogSlots = new RectTransform[dialogPositions.Length];
				foreach (TutorDialogPredefinedPos dialogPosition in dialogPositions)
				{
					holder.dialogSlots[(int)dialogPosition] = SceneObjects.ChildWith<RectTransform>(holder.gameObject, dialogPosition.ToString());
				}
			}
		}

		static RectTransform Pointer(GameObject canvas, string name)
		{
			GameObject pointer = SceneObjects.Child(canvas, name);
			SceneObjects.Add<FollowTransformOnCanvas>(pointer);
			return pointer.GetComponent<RectTransform>();
		}

		/// <summary>
		/// The album and the deck builder as the tutorial finds them by path: the album on the middle canvases with its
		/// deck tab and its list, whose columns of two cards show each card's buttons (evolve) once it is tapped; the
		/// deck builder's cards, each showing its change button once tapped, and its exit.
		/// </summary>
		static void TutorialAlbumAndDecks(GUIBuild build)
		{
			build.middleCanvas.name = "CampaignMenuMiddleCanvas";
			build.middleCanvas.cardsCollectionMenu.name = "CardsCollectionMenu";
			build.middleCanvas.cardsCollectionMenu.SetParent(Path(build.middleCanvas.gameObject, "Panel00").transform, false);
			Button(Path(build.middleCanvas.cardsCollectionMenu.gameObject, "Cards/CardsList/WoodenWindow/BottomPanelTabs/Tabs/decksTab"),
				() => build.MainMenuController.GoToMenu(GUIBuildViewModelType.DeckBuilderMenu, new GUIBuildDeckBuilderMenu.DeckBuilderWindowModeParameters(GUIBuildDeckBuilderMenu.WindowMode.ShowFromCardsCollection, GUIBuildDeckBuilderMenu.DeckType.Attack)));
			build.middleOfMidAndFrontCanvas.name = "CampaignMenuMiddleOfMiddleAndFront";
			RectTransform album = build.middleOfMidAndFrontCanvas.cardsCollectionMenu;
			album.name = "CardsCollectionMenu";
			album.SetParent(Path(build.middleOfMidAndFrontCanvas.gameObject, "Panel00 (1)").transform, false);
			build.cardList.name = "CardsList";
			build.cardList.transform.SetParent(Path(album.gameObject, "Cards").transform, false);
			build.cardList.content.name = "ElementsParent";
			build.cardList.templatePrefab.name = "DoubleCardTemplate";
			SceneObjects.Add<UnityEngine.UI.VerticalLayoutGroup>(build.cardList.templatePrefab);
			GameObject card = build.GetComponent<AssetList>().prefabs.Find(prefab => prefab.GetComponent<CollectionCard>() != null);
			CollectionCard collectionCard = card.GetComponent<CollectionCard>();
			SceneObjects.Set(SceneObjects.Add<Foundation.Databinding.BindingContext>(card), "viewModel", collectionCard);
			Bound(card, "CardOnClick");
			// The card's buttons show once it is tapped.
			collectionCard.buttonsContainer.name = "Buttons";
			collectionCard.buttonsContainer.gameObject.SetActive(false);
			SceneObjects.Add<UnityEngine.UI.VerticalLayoutGroup>(collectionCard.buttonsContainer.gameObject);
			Bound(Path(collectionCard.buttonsContainer.gameObject, "LevelUp"), "LevelUpOnClick");

			GUIBuildDeckBuilderMenu decks = build.MainMenuController.GetComponentInChildren<GUIBuildDeckBuilderMenu>(true);
			decks.name = "DeckBuilderMenu";
			Transform deckCards = decks.transform.Find("Cards");
			deckCards.SetParent(Path(decks.gameObject, "CardsContainer/CardsContainer2").transform, false);
			SceneObjects.Add<UnityEngine.UI.GridLayoutGroup>(deckCards.gameObject);
			GameObject item = deckCards.Find("__prefabs/_Item").gameObject;
			SceneObjects.Add<Foundation.Databinding.BindingContext>(item);
			Bound(item, "CardOnClick");
			SceneObjects.Add<UnityEngine.UI.VerticalLayoutGroup>(Path(item, "Buttons"));
			Bound(Path(item, "Buttons/Change"), "ChangeOnClick");
			Button(Path(decks.gameObject, "ExitButton"), build.ShowMainMenu);
		}

		/// <summary>
		/// A button of an item the code makes from a template, as the scene binds it: the element a tap lands on, whose
		/// click calls the command of the model its binding context holds.
		/// </summary>
		static void Bound(GameObject button, string command)
		{
			SceneObjects.Add<UIPro.InteractableElement>(button);
			SceneObjects.Add<Foundation.Databinding.InteractableElementBinder>(button).CreateInputEventBindingInfo(UIPro.InteractableElement.InputEvent.OnClick).bindingInfo.MemberName = command;
		}

		/// <summary>
		/// What the tutorial finds by path on the way to its versus battle: the battle menu's multiplayer button on its
		/// globe, and the choose-player menu's attack button on its front part.
		/// </summary>
		static void TutorialHeroAndPvp(GUIBuild build)
		{
			GUIBuildBattleMenuMultiplayerInfo multiplayer = build.MainMenuController.GetComponentInChildren<GUIBuildBattleMenu>(true).multiplayerInfo;
			multiplayer.multiplayerButton.name = "MultiplayerButton";
			multiplayer.multiplayerButton.transform.SetParent(Path(multiplayer.gameObject, "MultiplayerGlobe").transform, false);
			// A ProButton: its element's click calls the handler.
			SceneObjects.Add<UIPro.InteractableElement>(multiplayer.multiplayerButton.gameObject).eventPointerClick += (data, isMainPointer) => multiplayer.OnFightIndCampaignButtonClick();
			GUIBuildChoosePlayerMenu choosePlayer = build.MainMenuController.GetComponentInChildren<GUIBuildChoosePlayerMenu>(true);
			Button(Path(build.frontCanvas.choosePlayerMenu.gameObject, "AttackButton"), choosePlayer.OnAttackClicked);
		}

		/// <summary>
		/// What the guardian's hatch, its feeding and the gifted tower's placing read: the guardian's evolve camera's
		/// place and viewport for each stage past the egg, and the layers its toys are taken on; the guardian's rename
		/// popup's name field; the storage card's place button.
		/// </summary>
		static void TutorialGuardianAndTower(string scene, List<GameObject> roots)
		{
			if (scene == MainScene.Name)
			{
				DragonManager dragons = roots.Find(root => root.GetComponent<DragonManager>() != null).GetComponent<DragonManager>();
				SceneObjects.Set(dragons, "offsetForEachStage", new[] { new Vector3(0f, 4f, -10f) });
				SceneObjects.Set(dragons, "viewportYForEachStage", new[] { 0f });
				// A toy is taken up also while the tutorial focuses it on its layer.
				dragons.interactiveEntityLayer |= LayerMask.GetMask("TutorialLayer");
			}
			else if (scene == "MapDefend")
			{
				GUIBuild build = roots.Find(root => root.GetComponent<GUIBuild>() != null).GetComponent<GUIBuild>();
				// The hatched guardian's name is typed into the rename popup's field.
				GUIBuildChangeDragonNamePopup rename = build.changeDragonNamePopup;
				rename.GetComponentInChildren<TMPro.TMP_InputField>(true).onValueChanged.AddListener(rename.OnInputNameChanged);
				// A building's card in the storage shows its place button among the card's buttons.
				CollectionCard card = build.GetComponent<AssetList>().prefabs.Find(prefab => prefab.GetComponent<CollectionCard>() != null).GetComponent<CollectionCard>();
				card.placeButton.name = "Place";
				card.placeButton.transform.SetParent(card.buttonsContainer, false);
				Bound(card.placeButton.gameObject, "PlaceOnClick");
			}
		}
	}

	/// <summary>
	/// An animator's controller that goes back to its idle state once the clip of the state it plays has ended (the
	/// stand-in's animator runs no state machine), so that the state can be played again.
	/// </summary>
	public sealed class StateBackToIdle : MonoBehaviour
	{
		public string idle = "Idle";

		void Update()
		{
			Animator animator = GetComponent<Animator>();
			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
			if (state.normalizedTime >= 1f && !state.IsName(idle))
			{
				animator.Play(idle);
			}
		}
	}
}
