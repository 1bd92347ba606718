// The base part's scene objects: the event system that input goes through, the layers that taps and drags on the
// base raycast against (the terrain, the buildings' views, the guardian and its toys).
using System.Collections.Generic;
using Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	public static partial class Scenes
	{
		const string TerrainLayer = "Terrain";
		internal const string BuildViewLayer = "BuildView";
		internal const string InteractiveEntityLayer = "InteractiveEntity";
		internal const string DragonLayer = "Dragon";

		const float CameraTilt = 45f;
		const float CameraDistance = 30f;

		static partial void BaseParts(string scene, List<GameObject> roots)
		{
			if (scene == MainScene.Name)
			{
				roots.Insert(0, EventSystemRoot());
				DragonManager dragons = roots.Find(root => root.GetComponent<DragonManager>() != null).GetComponent<DragonManager>();
				dragons.interactiveEntityLayer = LayerMask.GetMask(InteractiveEntityLayer);
				// The egg is tapped also while a hint spotlights it on the tutorial's layer.
				dragons.eggCastLayer = LayerMask.GetMask(DragonLayer, "TutorialLayer");
			}
			else if (scene == "MapDefend")
			{
				roots.Add(Terrain());
				// The camera looks down on the base from above its container.
				GameObject cameraContainer = roots.Find(root => root.name == "CameraContainer");
				cameraContainer.transform.rotation = Quaternion.Euler(CameraTilt, 0f, 0f);
				cameraContainer.transform.Find("Main Camera").localPosition = new Vector3(0f, 0f, -CameraDistance);
				BuildManager build = roots.Find(root => root.GetComponent<BuildManager>() != null).GetComponent<BuildManager>();
				build.terrainRaycastMask = LayerMask.GetMask(TerrainLayer);
				build.buildViewRaycastMask = LayerMask.GetMask(BuildViewLayer);
				// The whole of the map's build area takes buildings.
				roots.Find(root => root.GetComponent<MapGrid>() != null).GetComponent<MapGrid>().buildBlockRangeFromStartOfMap = 0f;
				build.entityBuildViewPrefab.GetComponentInChildren<BoxCollider>(true).gameObject.layer = LayerMask.NameToLayer(BuildViewLayer);
				// An edited building is drawn grey with an outline.
				EntityBuildView view = build.entityBuildViewPrefab.GetComponent<EntityBuildView>();
				view.grayscaleMaterial = new Material(Shader.Find("Standard"));
				view.grayscaleParticleMaterial = new Material(Shader.Find("Standard"));
				view.outlineMaterial = new Material(Shader.Find("Standard"));

				GameObject gui = roots.Find(root => root.GetComponent<GUIBuild>() != null);
				gui.GetComponent<AssetList>().prefabs.Add(CollectionCardTemplate(gui.transform.Find("__prefabs").gameObject));
				// The album's list of cards belongs to the album.
				LongList cardList = gui.GetComponent<GUIBuild>().cardList;
				UnityEngine.Object.DestroyImmediate(cardList.CardsCollectionMenu.gameObject);
				cardList.CardsCollectionMenu = gui.GetComponentInChildren<GUIBuildCardsCollectionMenu>(true);
				CardWindow(gui.GetComponent<GUIBuild>().CardPreviewAndUpgradeWindows.cardInfoEvolveCompareCardPurchase);
				Dragon3D(gui);
				DeckBuilder(gui.GetComponentInChildren<GUIBuildDeckBuilderMenu>(true));
			}
		}

		/// <summary>
		/// A card of the storage, the album and the decks: the card's face, its buttons and evolve icons.
		/// </summary>
		static GameObject CollectionCardTemplate(GameObject parent)
		{
			GameObject card = SceneObjects.Child(parent, "CollectionCard");
			SceneObjects.Add<CollectionCard>(card);
			SceneObjects.Add<CollectionCardReferenceContainer>(card);
			SceneObjects.ChildWith<GUICardBase>(card, "Card");
			SceneObjects.Wire(card);
			return card;
		}

		/// <summary>
		/// The card info, evolve and compare window: the two cards side by side and their factions, the evolve effect.
		/// </summary>
		static void CardWindow(GUIBuildCardInfoEvolveCompareCardPurchase window)
		{
			GameObject root = window.gameObject;
			SceneObjects.ChildWith<GUICardBase>(SceneObjects.Child(root, "OldCard"), "Card");
			SceneObjects.ChildWith<GUICardBase>(SceneObjects.Child(root, "NewCard"), "Card");
			SceneObjects.ChildWith<GUIRPS>(root, "RPSLeft");
			SceneObjects.ChildWith<GUIRPS>(root, "RPSRight");
			EvolveEffectController effect = SceneObjects.ChildWith<EvolveEffectController>(root, "EvolveEffect");
			SceneObjects.Add<CardUpgradeAnimationEventHandler>(root);
			SceneObjects.Wire(root);
			// The flash runs over the effect's image; the glow of its particles is the sprite of the card's kind.
			SceneObjects.Add<Image>(effect.effectController.gameObject);
			effect.GetComponent<SpriteAtlas>().sprites = new[] { BareSprite("cardEvolveVfx"), BareSprite("cardEvolveVfxNoMana") };
			// Its animator plays the evolve on "start": the card grows (the cover comes), then the flash.
			root.GetComponent<Animator>().runtimeAnimatorController = Animations(
				Clip("Evolve", 1.5f, Event("OnEvolveScaleEffectFinished", 0.5f), Event("OnEvolveAnimationEnded", 1.5f)));
			TriggeredState evolve = SceneObjects.Add<TriggeredState>(root);
			evolve.trigger = "start";
			evolve.state = "Evolve";
		}

		static Sprite BareSprite(string name)
		{
			Sprite sprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
			sprite.name = name;
			return sprite;
		}

		/// <summary>
		/// The guardian's marks over the base, which follow the guardian on the base's back canvas: the cloud of what it
		/// wants, its hearts and gems, the clock of its next meal, its effects.
		/// </summary>
		static void Dragon3D(GameObject gui)
		{
			GUIBuildDragon3D dragon = SceneObjects.ChildWith<GUIBuildDragon3D>(gui, "GUIBuildDragon3D");
			SceneObjects.Wire(dragon.gameObject);
			foreach (GameObject mark in new[] { dragon.cloud, dragon.hearths, dragon.gems })
			{
				SceneObjects.Add<Animator>(mark);
				SceneObjects.Add<FollowTransformOnCanvas>(mark);
			}
			SceneObjects.Child(dragon.gems, "Gem");
			SceneObjects.Add<FollowTransformOnCanvas>(dragon.clockCloud);
			SceneObjects.Add<FollowTransformOnCanvas>(dragon.vfxParent);
		}

		/// <summary>
		/// The deck builder's cards: the hero's card and the list of the deck's cards, an item shown for each card of the
		/// deck (its card face in it).
		/// </summary>
		static void DeckBuilder(GUIBuildDeckBuilderMenu deckBuilder)
		{
			SceneObjects.Wire(SceneObjects.ChildWith<GUICardBase>(deckBuilder.heroCardGO, "Card").gameObject);
			DeckCardList list = SceneObjects.ChildWith<DeckCardList>(deckBuilder.gameObject, "Cards");
			list.deckBuilder = deckBuilder;
			GameObject prefabs = SceneObjects.Child(list.gameObject, "__prefabs");
			prefabs.SetActive(false);
			list.itemTemplate = SceneObjects.Child(prefabs, "_Item");
			SceneObjects.Wire(SceneObjects.ChildWith<GUICardBase>(list.itemTemplate, "Card").gameObject);
			// The tabs: the attack decks' (tab n is button n - 1, up to LAST_ATTACK_DECK_INDEX), then the defence deck's.
			deckBuilder.tabsGroup.buttons = new[]
			{
				SceneObjects.ChildWith<StatesHelperProButton>(deckBuilder.tabsGroup.gameObject, "Attack1Tab"),
				SceneObjects.ChildWith<StatesHelperProButton>(deckBuilder.tabsGroup.gameObject, "Attack2Tab"),
				SceneObjects.ChildWith<StatesHelperProButton>(deckBuilder.tabsGroup.gameObject, "Defence1Tab"),
			};
		}

		/// <summary>
		/// The event system, kept across scenes with its input modules (the container leaves the touch module).
		/// </summary>
		static GameObject EventSystemRoot()
		{
			GameObject root = SceneObjects.Root("EventSystem");
			EventSystemContainer container = SceneObjects.Add<EventSystemContainer>(root);
			container.eventSystem = SceneObjects.Add<EventSystem>(root);
			container.standaloneInputModule = SceneObjects.Add<StandaloneInputModule>(root);
			container.touchInputModule = SceneObjects.Add<TouchInputModule>(root);
			SceneObjects.Wire(root);
			return root;
		}

		/// <summary>
		/// The ground of the map, which a dragged building follows.
		/// </summary>
		static GameObject Terrain()
		{
			GameObject terrain = SceneObjects.Root("Terrain");
			terrain.layer = LayerMask.NameToLayer(TerrainLayer);
			BoxCollider ground = SceneObjects.Add<BoxCollider>(terrain);
			ground.center = new Vector3(mapLeftBot.x + mapSize.x / 2f, -0.5f, mapLeftBot.y + mapSize.y / 2f);
			ground.size = new Vector3(mapSize.x, 1f, mapSize.y);
			return terrain;
		}
	}

	/// <summary>
	/// The state an animator's controller goes to when its trigger is set (the stand-in's animator runs no state
	/// machine): the state plays, and its clip's events come as its time passes.
	/// </summary>
	public sealed class TriggeredState : MonoBehaviour
	{
		public string trigger;
		public string state;

		void Update()
		{
			Animator animator = GetComponent<Animator>();
			if (animator.GetBool(trigger))
			{
				animator.ResetTrigger(trigger);
				animator.Play(state);
			}
		}
	}

	/// <summary>
	/// The deck builder's list of cards, as the scene's list binder shows its collection: an item object for each card
	/// the collection holds (its binding context holding the card), which the card then shows itself on.
	/// </summary>
	public sealed class DeckCardList : MonoBehaviour
	{
		public GUIBuildDeckBuilderMenu deckBuilder;
		public GameObject itemTemplate;

		void Update()
		{
			for (int i = 0; i < deckBuilder.cards.Count; i++)
			{
				if (deckBuilder.cards[i].gameObject != null) continue;
				GameObject item = Instantiate(itemTemplate, transform);
				item.name = "_Item " + i;
				deckBuilder.cards[i].gameObject = item;
				Foundation.Databinding.BindingContext context = item.GetComponent<Foundation.Databinding.BindingContext>();
				if (context != null) context.DataInstance = deckBuilder.cards[i];
				deckBuilder.cards[i].Init();
			}
		}
	}
}
