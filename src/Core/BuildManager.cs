/*
 * Runs the build mode for the local player's base, where each entity gets an EntityBuildView that
 * the player can select, drag, rotate, spawn from storage, evolve or remove. Enable creates or
 * re-enables build views, and Disable switches them off and hides the build-mode visuals. Pointer
 * events from PointerController reach OnPointerUp and the drag methods, which raycast into the
 * scene and forward the event to the hit MapGridElement. The selected element is held in
 * CurrentEditedBuildView or CurrentEditedBuildableEnvironment, and each change runs
 * OnMapGridElementSelectionChange to switch the grid, frame, area effect and GUI panels. Adding,
 * moving and removing entities is mirrored to BackendServices, where DefendSettingsInstanceId
 * links each entity to its stored instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.Enums;
using Core.InGameModels;
using Core.InitData;
using Core.Settings;
using ZenleRix;
using System;
using UnityEngine.EventSystems;


namespace Core
{
	public class BuildManager : DestroyableSingleton<BuildManager>
	{
		public Action onEnabled;
		public Action onDisabled;

		[HeaderAttribute("Color settings")]
		public Color enabledColor = new Color(0.11372549f, 0.7058824f, 0.0000000f);
		public Color disabledColor = new Color(0.8431373f, 0.0000000f, 0.0000000f);
		public Color enabledColorMidCell = new Color(0.0000000f, 0.8509804f, 0.9254902f);

		public LayerMask terrainRaycastMask;
		public LayerMask buildViewRaycastMask;
		/// <summary>
		/// Layers tested by OnEntityDragStart, together with buildViewRaycastMask, so that a drag
		/// can start on a build view's rotate handle.
		/// </summary>
		public LayerMask rotateCircleRaycastMask;

		public GameObject entityBuildViewPrefab;
		public BuildViewMapGrids buildViewMapGrids;
		public Transform raycastCollider;
		public AreaBuildBorderEffect buildAreaEffect;

		/// <summary>
		/// Every build view made by CreateBuildView is added here, and DestroyBuildView removes it
		/// again; UpdateEvolution searches this list by package name.
		/// </summary>
		private List<EntityBuildView> buildViewList = new List<EntityBuildView>();

		private GameObject buildMapFrame = null;

		private EntityBuildView currentEditedBuildView;
		private BuildableEnvironment currentEditedBuildableEnvironment;
		private EventSystem eventSystem;

		private bool editItemFromStash = false;
		private bool enableEditing;

		public List<EntityBuildView> BuildViewList { get { return buildViewList; } }

		public bool IsActive { get; private set; }
		/// <summary>
		/// True only when both the camera and GUIBuild singletons exist, the camera is not being
		/// dragged and no build menu is open.
		/// </summary>
		public bool CanToggleEdit
		{
			get
			{
				return
					( DestroyableSingleton<CameraController>.instance != null ) &&
					( Singleton<GUIBuild>.instance != null ) &&
					!DestroyableSingleton<CameraController>.instance.IsDragged &&
					!Singleton<GUIBuild>.instance.IsAnyMenuVisible;
			}
		}

		/// <summary>
		/// Looked up once with FindObjectOfType on the first read and then cached; the lookup runs
		/// again only while the cached value is null.
		/// </summary>
		public GameObject BuildMapFrame
		{
			get
			{
				if ( buildMapFrame == null )
				{
					buildMapFrame = FindObjectOfType<MapSettings>().buildMapFrame;
				}
				return buildMapFrame;
			}
		}

		/// <summary>
		/// Falls back to the component on the camera controller's object when the inspector field
		/// is empty, and caches it in that field.
		/// </summary>
		public AreaBuildBorderEffect BuildAreaEffect
		{
			get
			{
				if ( buildAreaEffect == null )
				{
					buildAreaEffect = DestroyableSingleton<CameraController>.instance.GetComponent<AreaBuildBorderEffect>();
				}
				return buildAreaEffect;
			}
		}

		/// <summary>
		/// Pointer-up raycasts hit either bare terrain or a build view, so a tap on empty ground
		/// can still end the current selection.
		/// </summary>
		public LayerMask EditRaycastMask{ get { return terrainRaycastMask | buildViewRaycastMask; } }

		public EntityBuildView CurrentEditedBuildView
		{
			get
			{
				return currentEditedBuildView;
			}
			// The selection-change handler runs only when the value actually changes, so setting
			// the same view again does not rebuild the GUI.
			set
			{
				if ( currentEditedBuildView != value )
				{
					currentEditedBuildView = value;
					OnMapGridElementSelectionChange( value );
				}
			}
		}

		public BuildableEnvironment CurrentEditedBuildableEnvironment
		{
			get
			{
				return currentEditedBuildableEnvironment;
			}
			set
			{
				if ( currentEditedBuildableEnvironment != value )
				{
					currentEditedBuildableEnvironment = value;
					OnMapGridElementSelectionChange( value );
				}
			}
		}

		/// <summary>
		/// The getter prefers the build view; the environment is returned only while no build view
		/// is selected.
		/// </summary>
		public MapGridElement CurrentEditedMapGridElement
		{
			get
			{
				if ( CurrentEditedBuildView != null )
				{
					return CurrentEditedBuildView;
				}
				else
				{
					return CurrentEditedBuildableEnvironment;
				}
			}
			// A non-null value sets only the property that matches its grid field type, and a
			// value of any other type is ignored. Only null clears both.
			set
			{
				if ( value != null )
				{
					if ( value.GridFieldType == MapGridFieldType.EntityBuildView )
					{
						CurrentEditedBuildView = ( EntityBuildView )value;
					}
					else if ( value.GridFieldType == MapGridFieldType.Growable || value.GridFieldType == MapGridFieldType.Decoration )
					{
						CurrentEditedBuildableEnvironment = ( BuildableEnvironment )value;
					}
				}
				else
				{
					CurrentEditedBuildView = null;
					CurrentEditedBuildableEnvironment = null;
				}
			}
		}

		public bool EditItemFromStash
		{
			get
			{
				return editItemFromStash;
			}
			// Editing a stashed item shows the to-storage button and hides the static storage and
			// cancel buttons; false reverses all three.
			set
			{
				editItemFromStash = value;
				Singleton<GUIBuild>.instance.BuildViewButtons.ShowStaticStorageButton = !value;
				Singleton<GUIBuild>.instance.BuildViewButtons.ToStorageButtonVisibility = value;
				Singleton<GUIBuild>.instance.BuildViewButtons.CancelButtonVisibility = !value;
			}
		}

		public bool EnableEditing
		{
			get
			{
				return enableEditing;
			}
			// Any current build view stops editing before the flag changes, so no view is left
			// mid-edit when the free camera is toggled.
			set
			{
				if ( CurrentEditedBuildView != null )
				{
					CurrentEditedBuildView.StopEditing( false );
				}
				enableEditing = value;
				DestroyableSingleton<CameraController>.instance.FreeCamera = value;
				IsActive = value;
			}
		}

		public bool IsBuildModeBlockedByTutorial { get; set; }

		/// <summary>
		/// Clears the flag without touching the GUI buttons, unlike the EditItemFromStash setter.
		/// </summary>
		public void ResetEditItemFromStash()
		{
			editItemFromStash = false;
		}

		/// <summary>
		/// Entities that have no build view yet get one here; the others have their existing view
		/// enabled again. onEnabled fires last, after everything is set up.
		/// </summary>
		public void Enable()
		{
			// The build limit is a level-based factor times the map width; for example a factor of
			// 0.5 on a map 200 units wide gives 100.
			DestroyableSingleton<MapSettings>.instance.BuildLimitDistance = PersistentSingleton<InitDataManager>.instance.GetBuildLimitLengthFactor( User.LocalUser.Level ) * DestroyableSingleton<MapSettings>.instance.mapSize.x;
			DestroyableSingleton<MapSettings>.instance.CreateWorldMark();
			buildViewMapGrids.SwitchGridType( MapGridType.Hex );
			DestroyableSingleton<CameraController>.instance.FreeCamera = true;
			IsActive = true;
			gameObject.SetActive( true );
			BuildAreaEffect.enabled = true;

			for ( int i = 0 ; i < Player.LocalPlayer.Entities.Count ; i++ )
			{
				Entity e = Player.LocalPlayer.Entities[i];
				if ( e.EntityBuildView == null )
				{
					CreateBuildView( e );
				}
				else
				{
					e.EnableBuildView();
				}
			}
			if ( onEnabled != null )
			{
				onEnabled();
			}
		}

		/// <summary>
		/// Disable tolerates a missing local player and null entries in its list, since it can run
		/// while the scene is being torn down.
		/// </summary>
		public void Disable()
		{
			DestroyableSingleton<MapSettings>.instance.RemoveWorldMark();
			if ( Player.LocalPlayer != null )
			{
				foreach ( Entity e in Player.LocalPlayer.Entities )
				{
					if ( e != null )
					{
						e.DisableBuildView();
					}
				}
			}
			BuildMapFrame.SetActive( false );
			BuildAreaEffect.enabled = false;
			DestroyableSingleton<CameraController>.instance.FreeCamera = false;
			IsActive = false;
			gameObject.SetActive( false );
			if ( onDisabled != null )
			{
				onDisabled();
			}
		}

		/// <summary>
		/// The view is parented to the entity and placed at the entity's position, with its local
		/// rotation and scale reset.
		/// </summary>
		public EntityBuildView CreateBuildView( Entity entity )
		{
			GameObject go = Instantiate( entityBuildViewPrefab, Vector3.zero, Quaternion.identity );
			go.name = "BuildView";
			go.transform.parent = entity.Trans;
			EntityInitData entityInitData = PersistentSingleton<InitDataManager>.instance.GetUnitData( entity.CodeName );
			EntityBuildView entityBuildView = go.GetComponent<EntityBuildView>();

			go.transform.position = entity.Position;
			go.transform.localRotation = Quaternion.identity;
			go.transform.localScale = Vector3.one;
			entityBuildView.Initialize( entity );

			// With no skin list the package name is used as the skin; otherwise the skin is picked
			// by entity level, so level 1 uses index 0 and the level must not exceed the list
			// count.
			if ( entityInitData.skinNames == null || entityInitData.skinNames.Count == 0 )
			{
				entityBuildView.LoadSkin( entity.PackageName );
			}
			else
			{
				entityBuildView.LoadSkin( entityInitData.skinNames[entity.Level - 1] );
			}

			entity.AddBuildView( entityBuildView );

			buildViewList.Add( entityBuildView );

			return entityBuildView;
		}

		/// <summary>
		/// The selection is cleared first so that the selection-change handler runs while the view
		/// still exists; DestroyImmediate then removes it at once rather than at the end of the
		/// frame.
		/// </summary>
		public void DestroyBuildView( EntityBuildView buildView )
		{
			if ( buildView == CurrentEditedBuildView )
			{
				CurrentEditedBuildView = null;
			}
			buildViewList.Remove( buildView );
			DestroyImmediate( buildView.gameObject );
		}

		/// <summary>
		/// Creates a new entity at the target's XZ position, points the camera there and builds its
		/// view. SpawnEntity_Coroutine then starts editing once the skin has loaded. Trap entities
		/// are initialised as armed.
		/// </summary>
		public EntityBuildView SpawnEntityFromStorage( string entityCodeName, Vector3 targetPos )
		{
			EntityInitData entityInitData	= PersistentSingleton<InitDataManager>.instance.GetUnitData( entityCodeName );

			raycastCollider.gameObject.SetActive( false );
			var pos = targetPos.ToVec2XZ();
			DestroyableSingleton<CameraController>.instance.LookAt( targetPos );
			var entity = CreateEntity( entityCodeName, entityInitData, pos );

			if ( entity.IsTrap )
			{
				entity.InitTrap( true );
			}

			EntityBuildView entityBuildView = CreateBuildView( entity );
			
			StartCoroutine( SpawnEntity_Coroutine( entity.EntityBuildView ) );

			AnalyticsManager.SendBuildBuilding( entity.PackageName );

			return entityBuildView;
		}

		/// <summary>
		/// Spawns at the grid field closest to the point where the screen-centre ray meets the
		/// ground plane at groundY; if no field is found, only an error is logged.
		/// </summary>
		public void SpawnEntityFromStorage( string entityCodeName )
		{
			Vector3 worldPoint = MathSupport.CalcHitPointWithGround( DestroyableSingleton<CameraController>.instance.Cam.ScreenPointToRay( new Vector2( Screen.width * 0.5f, Screen.height * 0.5f ) ), DestroyableSingleton<MapSettings>.instance.groundY );
			Vector3 nearestFieldCoordinates;
			bool found = DestroyableSingleton<MapGrid>.instance.FindClosestFieldPos( worldPoint, out nearestFieldCoordinates );
			if ( found )
			{
				SpawnEntityFromStorage( entityCodeName, nearestFieldCoordinates );
			}
			else
			{
				this.LogError( "Could not fin closest field for pos:{0}", worldPoint );
			}
		}

		/// <summary>
		/// Replaces every entity of the card's base type with a new entity of the evolved code
		/// name, keeping position, rotation, arming state and backend instance id.
		/// </summary>
		public void UpdateEvolution( string cardCodeName )
		{
			string entityCodeName = Card.CardToSimpleCodeName( cardCodeName );
			// The base name is the text before the first underscore, e.g. "abc_2" gives "abc", and
			// it is matched against each entity's package name.
			string baseCodeName = entityCodeName.Split( '_' )[0];

			EntityInitData entityInitData = PersistentSingleton<InitDataManager>.instance.GetUnitData( entityCodeName );
			if ( entityInitData == null )
			{
				Debug.LogError( "Unable to find: " + entityCodeName );
				return;
			}
			var list = buildViewList.FindAll( x => x.Entity.PackageName == baseCodeName );
			foreach ( EntityBuildView buildView in list )
			{
				// The editing state is read before the old view is destroyed, because
				// DestroyBuildView may clear the selection.
				bool oldEditing = buildView.IsEditing;
				Entity entity = CreateEntity( entityCodeName, entityInitData, buildView.Entity.Position.ToVec2XZ() );
				entity.SetDefendSettingsInstanceId( buildView.Entity.DefendSettingsInstanceId );
				entity.InitTrap( buildView.Entity.IsArmed );

				var oldPos = buildView.Entity.Position;
				var oldRot = buildView.Entity.Trans.rotation;
				// The old entity leaves the player's list before its view is destroyed, and the
				// new view is built afterwards so that it attaches to the new entity.
				Player.LocalPlayer.Entities.Remove( buildView.Entity );
				DestroyBuildView( buildView );

				var bv = CreateBuildView( entity );
				entity.Position = oldPos;
				entity.Trans.rotation = oldRot;
				if ( oldEditing )
				{
					StartCoroutine( SpawnEntity_Coroutine( bv, false ) );
				}
			}
		}

		/// <summary>
		/// Tries seven candidates offset by 30% of the map depth from the original point: +z, -z,
		/// +x, -x, (-x,-z), (+x,+z) and (+x,-z). targetPos changes only on success, so every
		/// candidate is measured from the caller's point. For example, with a depth of 100 the
		/// offset is 30 units.
		/// </summary>
		public bool TryFindBuildPositionAround( ref Vector3 targetPos )
		{

			Vector3 tmpPos = targetPos + new Vector3( 0, 0, DestroyableSingleton<MapSettings>.instance.mapSize.y * 0.3f );
			if ( TryFindBuildPositionAroundAt( tmpPos, ref targetPos ) )
			{
				return true;
			}

			tmpPos = targetPos - new Vector3( 0, 0, DestroyableSingleton<MapSettings>.instance.mapSize.y * 0.3f );
			if ( TryFindBuildPositionAroundAt( tmpPos, ref targetPos ) )
			{
				return true;
			}

			tmpPos = targetPos + new Vector3( DestroyableSingleton<MapSettings>.instance.mapSize.y * 0.3f, 0, 0 );
			if ( TryFindBuildPositionAroundAt( tmpPos, ref targetPos ) )
			{
				return true;
			}

			tmpPos = targetPos - new Vector3( DestroyableSingleton<MapSettings>.instance.mapSize.y * 0.3f, 0, 0 );
			if ( TryFindBuildPositionAroundAt( tmpPos, ref targetPos ) )
			{
				return true;
			}

			tmpPos = targetPos - new Vector3( DestroyableSingleton<MapSettings>.instance.mapSize.y * 0.3f, 0,
				DestroyableSingleton<MapSettings>.instance.mapSize.y * 0.3f );
			if ( TryFindBuildPositionAroundAt( tmpPos, ref targetPos ) )
			{
				return true;
			}

			tmpPos = targetPos + new Vector3( DestroyableSingleton<MapSettings>.instance.mapSize.y * 0.3f, 0,
				DestroyableSingleton<MapSettings>.instance.mapSize.y * 0.3f );
			if ( TryFindBuildPositionAroundAt( tmpPos, ref targetPos ) )
			{
				return true;
			}

			tmpPos = targetPos + new Vector3( DestroyableSingleton<MapSettings>.instance.mapSize.y * 0.3f, 0,
				-DestroyableSingleton<MapSettings>.instance.mapSize.y * 0.3f );
			if ( TryFindBuildPositionAroundAt( tmpPos, ref targetPos ) )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Analytics are sent at once, even when the backend removal finishes later in its
		/// callback.
		/// </summary>
		public void RemoveEntity( Entity entity )
		{
			RemoveEntityInstance( entity );
			AnalyticsManager.SendDestroyBuilding( entity.PackageName );
		}

		/// <summary>
		/// An ordered chain of vetoes: an entity already picked up, a pointer that began over the
		/// GUI, a camera drag, build mode off, the pointer over a UI object, or a current view that
		/// is editing and cannot toggle. Any one of them blocks the pick-up.
		/// </summary>
		public bool CheckIfCanPickupSomething( int pointerId )
		{
			if ( PersistentSingleton<DragonManager>.instance.CurrentPickedUpInteractiveEntity != null )
			{
				return false;
			}

			// pointerId must be a valid index into currentPointers.
			if ( Singleton<PointerController>.instance.currentPointers[pointerId].isOverGUIOnPhaseBegin )
			{
				return false;
			}

			if ( DestroyableSingleton<CameraController>.instance.IsDragged )
			{
				return false;
			}

			// eventSystem is captured in Awake, so this check depends on Awake having run.
			if ( !IsActive || eventSystem.IsPointerOverGameObject() )
			{
				return false;
			}

			if ( CurrentEditedBuildView != null && CurrentEditedBuildView.IsEditing && !CurrentEditedBuildView.CanToggleEdit )
			{
				return false;
			}

			if ( PersistentSingleton<DragonManager>.instance.HasPickedUpInteractiveEntity )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Called through eventMainPointerUp while the component is enabled. The early returns skip
		/// taps that are already used, blocked by the pick-up checks, or blocked by the tutorial.
		/// </summary>
		public void OnPointerUp( int pointerId, Vector2 screenPos )
		{
			if ( PointerController.IsMainPointerUpUsed )
			{
				return;
			}

			if ( !CheckIfCanPickupSomething( pointerId ) )
			{
				return;
			}

			if ( IsBuildModeBlockedByTutorial )
			{
				return;
			}

			Ray ray = DestroyableSingleton<CameraController>.instance.Cam.ScreenPointToRay( screenPos.ToVec3XY() );
			RaycastHit hit;
			if ( Physics.Raycast( ray, out hit, float.PositiveInfinity, EditRaycastMask ) )
			{
				MapGridElement mapElement = hit.collider.gameObject.GetComponentInParent<MapGridElement>();
				// Tapping anything other than the current element, including bare terrain, stops
				// its editing and marks the pointer-up as used so that other listeners skip it.
				if ( CurrentEditedMapGridElement != null && CurrentEditedMapGridElement != mapElement )
				{
					CurrentEditedMapGridElement.StopEditing();
					PointerController.UseMainPointerUpEvent();
				}
				if ( mapElement != null )
				{
					mapElement.OnPointerUp( pointerId, screenPos, hit );
				}
			}
		}

		/// <summary>
		/// Only the currently edited build view can be dragged. For each hit, a rotate handle is
		/// tested before the body. Physics.RaycastAll does not return hits sorted by distance, so
		/// the first matching hit wins.
		/// </summary>
		public bool OnEntityDragStart( int pointerId, Vector2 screenPos )
		{
			Ray ray = DestroyableSingleton<CameraController>.instance.Cam.ScreenPointToRay( screenPos.ToVec3XY() );
			RaycastHit[] hits = Physics.RaycastAll( ray, float.PositiveInfinity, buildViewRaycastMask | rotateCircleRaycastMask );
			foreach ( RaycastHit hitInfo in hits )
			{
				BuildViewRotate bvr = hitInfo.collider.GetComponent<BuildViewRotate>();
				if ( bvr != null && bvr.BuildView == CurrentEditedBuildView )
				{
					bvr.OnDragStart( pointerId, screenPos );
					return true;
				}

				EntityBuildView buildView = hitInfo.collider.GetComponentInParent<EntityBuildView>();
				if ( buildView != null && buildView.IsEditing && buildView == CurrentEditedBuildView )
				{
					buildView.OnDragStart( pointerId, screenPos, hitInfo.point );
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Both the view and its rotate circle receive the stop, whichever of them started the
		/// drag, and true is returned whenever a view is selected.
		/// </summary>
		public bool OnEntityDragStop( int pointerId, Vector2 screenPos )
		{
			if ( CurrentEditedBuildView != null )
			{
				CurrentEditedBuildView.OnDragStop( pointerId, screenPos );
				CurrentEditedBuildView.rotateCircle.OnDragStop( pointerId, screenPos );
				return true;
			}
			return false;
		}

		/// <summary>
		/// The entity is saved with its XZ position, Y rotation and arming state. The backend
		/// callback then supplies the instance id, which also indexes DefendSettings.Entities for
		/// the card's spawned-amount update.
		/// </summary>
		public void AddEntityInstance( Entity entity )
		{
			EntityInstance entityInstance = new EntityInstance(
				entity.EntityCodeName,
				new Vector2( entity.transform.position.x, entity.transform.position.z ),
				entity.transform.rotation.eulerAngles.y,
				entity.IsArmed,
				new EntitySettings()
			);
			PersistentSingleton<BackendServices>.instance.AddEntityInstance(
				entityInstance,
				( int instanceId ) =>
				{
					entity.SetDefendSettingsInstanceId( instanceId );
					PersistentSingleton<BackendServices>.instance.LinkedCards[Card.CardToBaseCodeName( User.LocalUser.DefendSettings.Entities[instanceId].CodeName )].UpdateSpawnedAmount();
				}
			);
		}

		/// <summary>
		/// An id of -1 means the entity was never stored, so it is removed locally at once;
		/// otherwise local removal waits for the backend's confirmation.
		/// </summary>
		public void RemoveEntityInstance( Entity entity )
		{
			// The id is copied before the request so that the callback renumbers the other
			// entities from the removed slot.
			int tmpInstanceId = entity.DefendSettingsInstanceId;
			if ( tmpInstanceId == -1 )
			{
				Player.LocalPlayer.RemoveUnit( entity );
				DestroyBuildView( entity.EntityBuildView );
			}
			else
			{
				string tmpCodeName = entity.PackageName;
				PersistentSingleton<BackendServices>.instance.RemoveEntityInstance(
					entity.DefendSettingsInstanceId,
					() =>
					{
						DecrementEntitiesIds( tmpInstanceId );
						PersistentSingleton<BackendServices>.instance.LinkedCards[Card.CardToBaseCodeName( tmpCodeName )].UpdateSpawnedAmount();
						Player.LocalPlayer.RemoveUnit( entity );
						DestroyBuildView( entity.EntityBuildView );
					}
				);
			}
		}

		/// <summary>
		/// Sends the entity's current XZ position and yaw under its existing instance id; the
		/// completion callback does nothing.
		/// </summary>
		public void UpdateEntityInstance( Entity entity )
		{
			Vector2 tmpPosition = new Vector2( entity.transform.position.x, entity.transform.position.z );
			float tmpAngle = entity.transform.rotation.eulerAngles.y;

			PersistentSingleton<BackendServices>.instance.UpdateEntityInstance(
				entity.DefendSettingsInstanceId,
				new EntityInstance(
					entity.EntityCodeName,
					tmpPosition,
					tmpAngle,
					entity.IsArmed,
					new EntitySettings()
				),
				() =>
				{
				}
			);
		}

		public void RemoveLocalyUnitByCardInstanceId( string entityCodeName, string cardInstanceId )
		{
			foreach ( var i in new List<Entity>( Player.LocalPlayer.Entities ) )
			{
				if ( i.CodeName == entityCodeName )
				{
					Player.LocalPlayer.RemoveUnit( i );
					DestroyBuildView( i.EntityBuildView );
				}
			}
		}

		/// <summary>
		/// EventSystem.current is cached here for the pointer-over-UI test in
		/// CheckIfCanPickupSomething.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			eventSystem = EventSystem.current;
			IsBuildModeBlockedByTutorial = false;
		}

		/// <summary>
		/// Waiting until the end of the frame and checking the selection again keeps the panels
		/// open when another element is selected in the same frame. The area effect fades out only
		/// below Hi quality, since Hi and VeryHi leave it in preview mode.
		/// </summary>
		IEnumerator FadeOut_Coroutine()
		{
			yield return new WaitForEndOfFrame();
			if ( CurrentEditedBuildView == null )
			{
				if ( PersistentSingleton<QualityManager>.instance.GameQuality != Quality.Hi && PersistentSingleton<QualityManager>.instance.GameQuality != Quality.VeryHi )
				{
					BuildAreaEffect.FadeOut();
				}

				Singleton<GUIBuild>.instance.BuildViewButtons.Hide();
				Singleton<GUIBuild>.instance.editGrowablePanel.Hide();
			}
		}

		/// <summary>
		/// Ignored while a build view is selected, because selection controls the effect's mode
		/// then. Hi and VeryHi turn preview on and fade in when State is 1; Lo and Med turn preview
		/// off and fade out.
		/// </summary>
		void OnQualitySettingsUpdated( Quality quality )
		{
			if ( CurrentEditedBuildView != null )
			{
				return;
			}
			switch ( quality )
			{
				case Quality.Hi:
				case Quality.VeryHi:
					BuildAreaEffect.SetPreviewMode( true );
					if ( BuildAreaEffect.State == 1 )
					{
						BuildAreaEffect.FadeIn();
					}
					break;
				case Quality.Lo:
				case Quality.Med:
					BuildAreaEffect.SetPreviewMode( false );
					BuildAreaEffect.FadeOut();
					break;
				default:
					Debug.LogError( "Unsupported quality=" + quality );
					break;
			}
		}

		/// <summary>
		/// Each subscription here has a matching unsubscribe in OnDisable, so Enable and Disable,
		/// which toggle this object, also switch the event handling on and off.
		/// </summary>
		void OnEnable()
		{
			if ( Singleton<PointerController>.instance )
			{
				Singleton<PointerController>.instance.eventMainPointerUp += OnPointerUp;
			}
			if ( PersistentSingleton<QualityManager>.instance != null )
			{
				PersistentSingleton<QualityManager>.instance.onQualitySettingsUpdated += OnQualitySettingsUpdated;
			}
			GlobalResponse.onUserCardLevelChange += OnUserCardLevelChange;
			GlobalResponse.onUserLevelChange += OnUserLevelChange;
		}

		void OnDisable()
		{
			if ( Singleton<PointerController>.instance )
			{
				Singleton<PointerController>.instance.eventMainPointerUp -= OnPointerUp;
			}
			if ( PersistentSingleton<QualityManager>.instance != null )
			{
				PersistentSingleton<QualityManager>.instance.onQualitySettingsUpdated -= OnQualitySettingsUpdated;
			}
			GlobalResponse.onUserCardLevelChange -= OnUserCardLevelChange;
			GlobalResponse.onUserLevelChange -= OnUserLevelChange;
		}

		/// <summary>
		/// Reskins the matching local entities with the skin for the new level (level 1 uses index
		/// 0). The main base is skipped when the level equals the main base level set for the
		/// user's current level.
		/// </summary>
		void OnUserCardLevelChange( string cardCodeName, int level )
		{
			string entityCodeName = Card.CardToSimpleCodeName( cardCodeName.ToString() );
			foreach ( var i in Player.LocalPlayer.Entities )
			{
				if ( i != null && i.CodeName == entityCodeName && i.EntityBuildView != null )
				{
					if ( i.IsMainBase && level == PersistentSingleton<InitDataManager>.instance.GetPlayerLevelConfig( User.LocalUser.Level ).mainBaseLevel )
					{
						continue;
					}
					EntityInitData entityInitData = PersistentSingleton<InitDataManager>.instance.GetUnitData( entityCodeName );
					i.EntityBuildView.LoadSkin( entityInitData.skinNames[level - 1] );
				}
			}
		}

		/// <summary>
		/// Recomputes the build limit from User.LocalUser.Level, the same way Enable does; the
		/// before and after arguments are not read. It then rebuilds the world mark, grid fields
		/// and limit view.
		/// </summary>
		void OnUserLevelChange( int before, int after )
		{
			DestroyableSingleton<MapSettings>.instance.BuildLimitDistance = PersistentSingleton<InitDataManager>.instance.GetBuildLimitLengthFactor( User.LocalUser.Level ) * DestroyableSingleton<MapSettings>.instance.mapSize.x;
			DestroyableSingleton<MapSettings>.instance.CreateWorldMark();
			DestroyableSingleton<MapGrid>.instance.RetrieveFields();
			AreaBuildBorderEffect.UpdateLimitsView();
		}

		/// <summary>
		/// Returns null for any class type not listed in the switch, and callers use the result
		/// without a null check.
		/// </summary>
		Entity CreateEntity( string entityCodeName, EntityInitData initData, Vector2 pos )
		{
			Entity entity = null;
			switch ( initData.ClassType )
			{
				case EntityClassType.Mover:
					entity = Player.LocalPlayer.CreateUnit<Mover>( entityCodeName, Player.LocalPlayer.GetEntitySettings( entityCodeName ), pos );
					break;
				case EntityClassType.Attacker:
					entity = Player.LocalPlayer.CreateUnit<Attacker>( entityCodeName, Player.LocalPlayer.GetEntitySettings( entityCodeName ), pos );
					break;
				case EntityClassType.Entity:
					entity = Player.LocalPlayer.CreateUnit<Entity>( entityCodeName, Player.LocalPlayer.GetEntitySettings( entityCodeName ), pos );
					break;
			}
			return entity;
		}

		/// <summary>
		/// The debug line is green for a free spot and cyan for a blocked one, and stays for ten
		/// seconds in the scene view.
		/// </summary>
		bool TryFindBuildPositionAroundAt( Vector3 pos, ref Vector3 targetPos )
		{
			if ( EntityBuildView.CheckIfCanBuildAtPos( pos ) )
			{
				Debug.DrawLine( pos, pos + Vector3.up * 10, Color.green, 10 );
				targetPos = pos;
				return true;
			}
			else
			{
				Debug.DrawLine( pos, pos + Vector3.up * 10, Color.cyan, 10 );
				return false;
			}
		}

		/// <summary>
		/// Polls once per frame until the skin has loaded, because editing and taking grid fields
		/// need the skin in place.
		/// </summary>
		IEnumerator SpawnEntity_Coroutine( EntityBuildView buildView, bool fromStash = true )
		{
			do
			{
				yield return new WaitForEndOfFrame();
			} while ( buildView.EntitySkin == null );

			buildView.StartEditing( fromStash );

			DestroyableSingleton<MapGrid>.instance.Take( buildView.TakenFieldCoordinates, buildView );
		}

		/// <summary>
		/// Shifts every instance id above the removed one down by one, e.g. removing 3 turns 4 and
		/// 5 into 3 and 4, keeping ids in step with their index in the backend list. Only entities
		/// with a build view are renumbered.
		/// </summary>
		void DecrementEntitiesIds( int removedId )
		{
			var entities = Player.LocalPlayer.Entities;
			int numEntities = entities.Count;
			for ( int i = 0 ; i < numEntities ; ++i )
			{
				if ( entities[i].EntityBuildView != null && entities[i].DefendSettingsInstanceId > removedId )
				{
					entities[i].SetDefendSettingsInstanceId( entities[i].DefendSettingsInstanceId - 1 );
				}
			}
		}

		/// <summary>
		/// A non-null element shows the grid, frame and area effect, hides the bottom bar and chat,
		/// and opens the growable panel or the build view buttons depending on the element's type.
		/// Null reverses this and hands Esc back to GUIBuild.
		/// </summary>
		void OnMapGridElementSelectionChange( MapGridElement element )
		{
			if ( element != null )
			{
				raycastCollider.gameObject.SetActive( true );
				BuildMapFrame.SetActive( true );
				BuildViewMapGrid.Current.Enable();
				BuildAreaEffect.SetPreviewMode( false );
				// A fade-in runs only when the effect's State is 1; preview mode is turned off for
				// every selection, whatever the quality setting.
				if ( BuildAreaEffect.State == 1 )
				{
					BuildAreaEffect.FadeIn();
				}
				Singleton<GUIBuild>.instance.HideBottomBar();
				Singleton<GUIBuild>.instance.InGameChat.HideChat( true );
				if ( element.GridFieldType == MapGridFieldType.Growable )
				{
					Singleton<GUIBuild>.instance.editGrowablePanel.SetTarget( element );
					Singleton<GUIBuild>.instance.editGrowablePanel.Show();
				}
				else
				{
					Singleton<GUIBuild>.instance.BuildViewButtons.SetTarget( element );
				}

				foreach ( var i in Player.LocalPlayer.Entities )
				{
					if ( i == null )
					{
						continue;
					}
					if ( i.EntityBuildView == null )
					{
						continue;
					}
					// While something is selected, Esc cancels the current build view's editing,
					// checked at the time Esc is pressed.
					PersistentSingleton<InputManager>.instance.RegisterEscAction( () =>
					{
						if ( CurrentEditedBuildView != null )
						{
							CurrentEditedBuildView.CancelEditing( false );
						}
					} );
				}
			}
			else
			{
				raycastCollider.gameObject.SetActive( false );
				BuildMapFrame.SetActive( false );
				BuildViewMapGrid.Current.Disable();
				if ( PersistentSingleton<QualityManager>.instance.GameQuality == Quality.Hi || PersistentSingleton<QualityManager>.instance.GameQuality == Quality.VeryHi )
				{
					BuildAreaEffect.SetPreviewMode( true );
				}
				StartCoroutine( FadeOut_Coroutine() );

				foreach ( var i in Player.LocalPlayer.Entities )
				{
					if ( i == null )
					{
						Debug.LogWarning( "Null entity in player entities list" );
						continue;
					}
				}
				PersistentSingleton<InputManager>.instance.RegisterEscAction( Singleton<GUIBuild>.instance.HandleEsc );
				Singleton<GUIBuild>.instance.InGameChat.EnableChat();
			}
		}
	}

}
