// The prefabs a Unity project keeps under Resources, which the stand-in cannot read from files: for a path the code
// loads, a bare template object with the script the prefab carries (an entity's model class follows from the kind
// of its init data; a skill's script is the class its package names), no art; a gameplay icon is a blank texture.
// Templates sit under an inactive root kept across scene loads, so only their copies run.
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.Utilities.Tutorial2;
using Core.InGameModels;
using Core.InGameModels.Skills;
using Core.InitData;
using UnityEngine;

namespace Host
{
	public static class Prefabs
	{
		const string OtherPrefabsPath = "Other/";

		static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
		static GameObject holder;

		public static void Register()
		{
			templates.Clear();
			holder = null;
			StandIn.ResourceProvider = Load;
		}

		static UnityEngine.Object Load(string path, Type type)
		{
			// A gameplay icon's art is missing: a blank texture stands in for it.
			if (path.StartsWith(AssetPath.GameplayIconsPath, StringComparison.Ordinal) && type.IsAssignableFrom(typeof(Texture2D)))
			{
				return new Texture2D(1, 1);
			}
			GameObject template;
			if (!templates.TryGetValue(path, out template) || template == null)
			{
				template = Make(path);
				if (template == null)
				{
					return null;
				}
				templates[path] = template;
			}

			if (type == typeof(GameObject) || type == typeof(UnityEngine.Object))
			{
				return template;
			}
			return typeof(Component).IsAssignableFrom(type) ? template.GetComponent(type) : null;
		}

		static GameObject Make(string path)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Type script;
			if (path.StartsWith(AssetPath.EntityPrefabsPath, StringComparison.Ordinal))
			{
				script = EntityScript(name);
			}
			else if (path.StartsWith(AssetPath.SkillPrefabsPath, StringComparison.Ordinal))
			{
				script = SkillScript(name);
			}
			else if (path.StartsWith(AssetPath.SkinPrefabsPath, StringComparison.Ordinal))
			{
				script = SkinScript(name);
			}
			else if (path.StartsWith(OtherPrefabsPath, StringComparison.Ordinal))
			{
				// Markers and drawers the gameplay places in the world: an object with a drawn child.
				GameObject other = SceneObjects.Child(Holder(), name);
				GameObject model = SceneObjects.Child(other, "Model");
				SceneObjects.Add<MeshFilter>(model);
				SceneObjects.Add<MeshRenderer>(model);
				return other;
			}
			else if (path.StartsWith(AssetPath.TutorialPrefabsPath, StringComparison.Ordinal))
			{
				script = TutorialScript(name);
			}
			else
			{
				return null;
			}
			if (script == null)
			{
				return null;
			}

			GameObject template = SceneObjects.Child(Holder(), name);
			Component main = SceneObjects.Add(template, script);
			if (main is TutorialDecorator)
			{
				// The tutorial's canvases are found by their tag.
				template.tag = name;
				Scenes.TutorialCanvases(template);
			}
			EntitySkin skin = main as EntitySkin;
			if (skin != null)
			{
				skin.animSettings.attackViews = AttackViews(name, template);
				// A cast is let go half a second into its animation, which lasts a second.
				skin.animSettings.castTimeDelay = 0.5f;
				skin.animSettings.castDuration = 1f;
				// A hero's skin also stands in the hero selection, with its lobby animations.
				if (InitDataManager.instance.Heroes.Exists(hero => hero.skinNames.Contains(name)))
				{
					SceneObjects.Add<LobbyAnimatorContainer>(template).controller = new RuntimeAnimatorController();
				}
			}
			SceneObjects.Wire(template);
			if (skin != null)
			{
				// The model's extent: a building's view sizes the collider a tap hits by it.
				SceneObjects.Add<MeshFilter>(skin.rendererSettings.mainRenderer.gameObject).sharedMesh = ModelBox();
			}
			// A barracks' spawn raises what it spawns along its position-Y animation.
			foreach (ScriptedAnimationData animation in template.GetComponentsInChildren<ScriptedAnimationData>(true))
			{
				if (animation.name.StartsWith("positionY", StringComparison.Ordinal)) animation.property = ScriptedAnimationProperty.PositionY;
			}
			// The hero attacks the unit or building a tap hits in battle.
			if (main is Entity)
			{
				Body(template, "Default", 2f);
			}
			// The guardian and its toys are taken by a tap on their bodies.
			if (main is DragonSkin)
			{
				Body(template, Scenes.DragonLayer, 1f);
			}
			// An obstacle is tapped like a building.
			if (main is BuildableEnvironmentSkin)
			{
				Body(template, Scenes.BuildViewLayer, 2f);
			}
			GuardianInteractionEntityView toy = main as GuardianInteractionEntityView;
			if (toy != null)
			{
				UnityEngine.Object.DestroyImmediate(toy.colliderRef.gameObject);
				toy.colliderRef = Body(template, Scenes.InteractiveEntityLayer, 1f);
			}
			if (main is UserChestSkin)
			{
				Scenes.ChestSkin((UserChestSkin)main);
			}
			return template;
		}

		static BoxCollider Body(GameObject template, string layer, float size)
		{
			BoxCollider body = SceneObjects.ChildWith<BoxCollider>(template, "Body");
			body.gameObject.layer = LayerMask.NameToLayer(layer);
			body.center = new Vector3(0f, size / 2f, 0f);
			body.size = Vector3.one * size;
			return body;
		}

		/// <summary>
		/// The box a model takes, one unit wide and two high, corners only.
		/// </summary>
		static Mesh ModelBox()
		{
			Mesh mesh = new Mesh();
			mesh.name = "ModelBox";
			mesh.vertices = new[] { new Vector3(-0.5f, 0f, -0.5f), new Vector3(0.5f, 2f, 0.5f) };
			return mesh;
		}

		static GameObject Holder()
		{
			if (holder == null)
			{
				holder = new GameObject("__resources");
				holder.SetActive(false);
				UnityEngine.Object.DontDestroyOnLoad(holder);
			}
			return holder;
		}

		/// <summary>
		/// The model class of the entity whose prefab is the package: the kind of its init data; or the view of a chest
		/// or chest worker.
		/// </summary>
		static Type EntityScript(string package)
		{
			InitDataManager data = InitDataManager.instance;
			if (data == null)
			{
				return null;
			}

			foreach (EntityInitData e in data.AllUnitsDict.Values)
			{
				if (e.packageName != package) continue;
				if (e is HeroInitData) return typeof(Hero);
				if (e is BossInitData) return typeof(Boss);
				if (e is MoverInitData) return typeof(Mover);
				if (e is AttackerInitData) return typeof(Attacker);
				return typeof(Entity);
			}
			// The chests and chest workers of a base are placed by their package's prefab too.
			if (data.Chests.Exists(c => c.packageName == package)) return typeof(UserChestView);
			if (data.UserChestWorkers.Exists(w => w.packageName == package)) return typeof(UserChestWorkerView);
			return null;
		}

		/// <summary>
		/// A skin shows each attack of the entity it dresses, timed as the attack's default view, shot from one
		/// point of the skin.
		/// </summary>
		static List<AttackViewInfo> AttackViews(string skin, GameObject template)
		{
			List<AttackViewInfo> views = new List<AttackViewInfo>();
			foreach (EntityInitData e in InitDataManager.instance.AllUnitsDict.Values)
			{
				AttackerInitData attacker = e as AttackerInitData;
				if (attacker == null || e.skinNames == null || !e.skinNames.Contains(skin)) continue;
				Transform origin = SceneObjects.Child(template, "ShootOrigin").transform;
				origin.localPosition = new Vector3(0f, 1f, 0.5f);
				foreach (InGameModels.Entity.Additionals.AttackInitData attack in attacker.attackAvailables)
				{
					AttackViewInfo view = new AttackViewInfo();
					view.type = attack.type;
					view.origins = new[] { origin };
					views.Add(view);
				}
				break;
			}
			return views;
		}

		/// <summary>
		/// The script of a skin: what the skin dresses (an entity, a chest, a chest worker, an obstacle), or for the
		/// guardian's toys and the shop's merchant the view the game spawns them with.
		/// </summary>
		static Type SkinScript(string skin)
		{
			InitDataManager data = InitDataManager.instance;
			DragonManager dragons = DragonManager.instance;
			if (data == null)
			{
				return null;
			}

			foreach (EntityInitData e in data.AllUnitsDict.Values)
			{
				if (e.skinNames != null && e.skinNames.Contains(skin)) return e is DragonInitData ? typeof(DragonSkin) : typeof(EntitySkin);
			}
			if (data.Chests.Exists(c => c.chestSkinName == skin)) return typeof(UserChestSkin);
			if (data.UserChestWorkers.Exists(w => w.workerSkinName == skin)) return typeof(UserChestWorkerSkin);
			if (data.Growables.Exists(g => g.skinCodeNames != null && g.skinCodeNames.Contains(skin))) return typeof(BuildableEnvironmentSkin);
			if (dragons != null && skin == dragons.whiteSheepSkinName) return typeof(SheepView);
			if (dragons != null && skin == dragons.ballSkinName) return typeof(HappinessBall);
			if (dragons != null && skin == dragons.dummySkinName) return typeof(FitnessDummy);
			return typeof(MiscUnitView);
		}

		/// <summary>
		/// The tutorial's GUI: its canvases (with the decorator the tutorial steps call) and the 3D tutor.
		/// </summary>
		static Type TutorialScript(string name)
		{
			if (name == "TutorialCanvases") return typeof(TutorialDecorator);
			if (name == "Tutor3D") return typeof(TutorialTutor3DObjectController);
			return null;
		}

		/// <summary>
		/// A skill's package names the script of its prefab; a unit's spawn card (Spawn&lt;Unit&gt;) carries the spawning
		/// script.
		/// </summary>
		static Type SkillScript(string package)
		{
			foreach (Type t in typeof(Skill).Assembly.GetTypes())
			{
				if (t.Name == package && typeof(Skill).IsAssignableFrom(t) && !t.IsAbstract)
				{
					return t;
				}
			}
			return package.StartsWith("Spawn", StringComparison.Ordinal) ? typeof(Core.InGameModels.Skills.ScriptableSkills.SpawnEntity) : null;
		}
	}
}
