// The base part's scene objects: the event system that input goes through, the layers that taps and drags on the
// base raycast against (the terrain, the buildings' views, the guardian and its toys).
using System.Collections.Generic;
using Core;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
	public static partial class Scenes
	{
		const string TerrainLayer = "Terrain";
		const string BuildViewLayer = "BuildView";
		const string InteractiveEntityLayer = "InteractiveEntity";
		const string DragonLayer = "Dragon";

		const float CameraTilt = 45f;
		const float CameraDistance = 30f;

		static partial void BaseParts(string scene, List<GameObject> roots)
		{
			if (scene == MainScene.Name)
			{
				roots.Insert(0, EventSystemRoot());
				DragonManager dragons = roots.Find(root => root.GetComponent<DragonManager>() != null).GetComponent<DragonManager>();
				dragons.interactiveEntityLayer = LayerMask.GetMask(InteractiveEntityLayer);
				dragons.eggCastLayer = LayerMask.GetMask(DragonLayer);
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
}
