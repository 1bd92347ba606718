/*
 * Shows an Entity in the scene: it instantiates a skin prefab as a child, caches that skin's
 * renderer, animation, audio and VFX settings, and records each material's original colours.
 * Initialize must run first; it stores the Entity, subscribes to its events and loads the skin,
 * and OnDestroy later unsubscribes. Entity events drive the rest: state changes set animator
 * states, hits play sounds and effects and start a material blink, buff changes tint materials or
 * attach pooled effects, and disappear events fade the body out. The body materials are shared by
 * the spawn fade-in and the disappear fade-out, which swap them between their original shader and
 * a see-through shader driven by _Visibility. The recorded colour snapshots are how ResetMaterials
 * undoes colour buffs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.InGameModels;
using UnityEngine;
using Animations;
using Core;
using Core.Enums;
using Core.InGameControllers;
using Core.InGameModels;
using Core.InGameModels.Skills;
using ZenleRix;

/// <summary>
/// Lives on the view's own GameObject; LoadSkin parents the skin instance under this transform, so
/// moving or disabling this object carries the skin with it.
/// </summary>
public class EntityView : MonoBehaviour {
  /// <summary>
  /// Null when skin loading threw or found nothing, and Initialize then returns before any trap or
  /// animator setup.
  /// </summary>
  protected EntitySkin skin;
  AnimSettings          animSettings;
  RendererSettings      rendSettings;
  RendererSettings      originRendSettings;
  EntityAudioSettings   audioSettings;
  EntityVFXSettings     vfxSettings;

  /// <summary>
  /// Snapshot of each main-renderer material's _Color, with opaque white recorded when the property
  /// is absent; ResetColor writes entry i back to material i.
  /// </summary>
  List<Color>        originMainMaterialsColors;
  /// <summary>
  /// Matching snapshot of _ColorAdd, with transparent black recorded when the property is absent.
  /// </summary>
  List<Color>        originMainMaterialsColorAdds;
  /// <summary>
  /// One inner list per non-null other renderer, each built the same way as the main-renderer
  /// snapshot.
  /// </summary>
  List<List<Color>>  originOtherMaterialsColors;
  List<List<Color>>  originOtherMaterialsColorAdds;
  /// <summary>
  /// Non-null while a hit blink runs; OnHandleHit starts a new blink only when this is null, so
  /// overlapping hits do not stack blinks.
  /// </summary>
  Coroutine          hitBlinkCoroutine;
  /// <summary>
  /// Current blink strength, between 0 and 0.5, and 0 whenever no blink is running.
  /// </summary>
  float              hitBlinkValue;
  //変更後マテリアルの格納先
  List<Material>           bodyMaterials;
  /// <summary>
  /// Shader of the first body material; Spawn_Coroutine puts every body material back on it after
  /// the fade-in.
  /// </summary>
  Shader                   originalShader;
  /// <summary>
  /// See-through variant picked in LoadSkin from the original shader's name; the spawn and
  /// disappear fades switch body materials to it so _Visibility can act.
  /// </summary>
  Shader                   deadBodyShader;
  /// <summary>
  /// Quad renderer built by GenerateRangeMesh and left inactive once created.
  /// </summary>
  Renderer                 rangeRenderer;
  Coroutine                castVFXCoroutine;

  public RendererSettings RendSettings {
    get { return rendSettings; }
  }

  public AnimSettings AnimSettings {
    get { return animSettings; }
  }

  public EntityAudioSettings AudioSettings {
    get { return audioSettings; }
  }

  public EntityVFXSettings VfxSettings {
    get { return vfxSettings; }
  }

  public EntitySkin Skin {
    get { return skin; }
  }

  public Entity Entity { get; protected set; }

  public GenericAnimator AnimController {
    get { return AnimSettings.animator; }
  }

  public float HitBlinkValue {
    get { return hitBlinkValue; }
  }

  public GenericAnimator SkinAnimator => skin.animSettings.animator;

  /// <summary>
  /// Lazy sequence that yields the main renderer first and then the other renderers in array order;
  /// it is empty when no renderer settings are loaded. Entries of the other-renderer array are
  /// yielded as they are, so callers may get nulls.
  /// </summary>
  public IEnumerable<Renderer> Renderers {
    get {
      if( RendSettings == null ) {
        yield break;
      }
      if( RendSettings.mainRenderer != null ) {
        yield return RendSettings.mainRenderer;
      }
      foreach( Renderer r in RendSettings.otherRenderers ) {
        yield return r;
      }
    }
  }

  public Renderer MainRenderer {
    get {
      if( RendSettings == null ) {
        return null;
      }
      return RendSettings.mainRenderer;
    }
  }

  /// <summary>
  /// Uses the skin's health-bar anchor when it has one, and otherwise the entity's own position, so
  /// buff effects placed over the head still get a position.
  /// </summary>
  public Vector3 HealthBarOriginPos {
    get {
      if( RendSettings == null || RendSettings.healthBarOrigin == null ) {
        return Entity.Position;
      }
      return RendSettings.healthBarOrigin.position;
    }
  }

  //ビューに色をつける場合のみこの関数を使う。Entityのレアリティの解釈はEntityView固有の処理なので、
  //他に呼ぶ場所がないかを確認して呼ぶ
	public Color RarityColor {
		// Prefers the skin's own rarity table and uses the shared particle conversion only when
		// there is no table or the table gives no colour for this rarity.
		get {
			if( RendSettings.raritiesToColors != null ) {
        var color = RendSettings.raritiesToColors.Convert( Entity.Rarity );
        if( color != null ) {
          return color.Value;
        }
      }
      return RarityToColor.ConvertForParticles( Entity.Rarity );
    }
  }

  public Vector3 Position {
    get {
      return Entity.Position;
    }
    set {
      Entity.Position = value;
    }
  }

  /// <summary>
  /// The renderer must be visible to some camera, and the game camera's horizontal viewport
  /// coordinate must also lie between 0 and 1. An entity at viewport x = 1.2 therefore counts as
  /// not visible even while its renderer is still being drawn.
  /// </summary>
  public bool IsVisible {
    get {
      if( !MainRenderer.isVisible) {
        return false;
      }
      return ViewportPos.x.IsBetween( 0.0f, 1.0f );
    }
  }

  /// <summary>
  /// Converts through the game camera held by CameraController; x and y are 0..1 across the screen
  /// and z is the depth from the camera.
  /// </summary>
  public Vector3 ViewportPos {
    get {
      return DestroyableSingleton<CameraController>.instance.Cam.WorldToViewportPoint( Position );
    }
  }

  public const string characterOpaqueShaderName        = "Galmetec/Character/OpaqueUnlitOutline";
  public const string characterDeadBodyShaderName      = "Galmetec/Character/HidingUnlitOutline";
  public const string characterDeadBodyShaderNameEmitAddtive = "Galmetec/Character/HidingUnlitOutlineAMaskedAddtive";
  public const string characterDeadBodyShaderNameEmitBlend = "Galmetec/Character/HidingUnlitOutlineAMasked";
  /// <summary>
  /// Length in seconds of one hit blink, which is half a sine wave in HitBlinkCoroutine.
  /// </summary>
  public const float  hitBlinkTime                    = 0.25f;
  /// <summary>
  /// Scale of the sine in Spawn_Coroutine: 0.125 s of elapsed time adds half a cycle, so the spawn
  /// flicker has a 0.25 s period.
  /// </summary>
  public const float  spawnBlinkTime                    = 0.125f;

  Coroutine animateBuffCoroutine;
  protected List<KeyValuePair<ScriptableSkill, Autodestroy>> visualBuffs = new List<KeyValuePair<ScriptableSkill, Autodestroy>>();
  protected List<ScriptableSkill> colorBuffs = new List<ScriptableSkill>();
  /// <summary>
  /// Time of the last hit effect; starting at 1 means the first effect also waits until Time.time
  /// passes 1 plus the interval.
  /// </summary>
  float lastHandleHitFXTime = 1f;

  /// <summary>
  /// Order matters here: Entity must be set before LoadSkin reads it, and events are subscribed
  /// before loading so they are still in place when the skin fails. A load exception is logged and
  /// not rethrown. Traps get their armed flag on the Animator and show the blob shadow only while
  /// unarmed. The closing SetState puts the animator into state 0.
  /// </summary>
  public virtual void Initialize( Entity entity ) {
    Entity = entity;
    EventsRegister( entity );
    try {
      LoadSkin();
    } catch( System.Exception e ) {
        UnityEngine.Debug.LogError( "Load skin error in " + entity.PackageName + ":\n" + e );
    }
    if( skin == null ) {
      return;
    }

    if( entity.IsTrap ) {
      if( skin.animSettings.animator != null ) {
        skin.animSettings.animator.GetComponent<Animator>().SetBool( "isArmed", entity.IsArmed );
      } else {
        Debug.LogError( "Trap doesnt have animator: " + entity.CodeName );
      }
      if (skin.rendererSettings.blobShadowRenderer != null) skin.rendererSettings.blobShadowRenderer.gameObject.SetActive( !Entity.IsArmed );
      skin.SetupTrapVisualState( entity.IsArmed );
    }
    if( AnimController != null ) {
      AnimController.SetState(0, 1.0f, -1 );
    }
  }

  /// <summary>
  /// Does nothing when the skin has no blob shadow renderer.
  /// </summary>
  public void SetBlobVisible( bool isVisible ) {
    if (RendSettings.blobShadowRenderer)
      RendSettings.blobShadowRenderer.enabled = isVisible;
    }

  /// <summary>
  /// Toggles every renderer from Renderers and also the blob shadow; Reset calls it with true so a
  /// reused view is shown again.
  /// </summary>
  public void SetVisualPartVisibile( bool isVisible ) {
    foreach( Renderer rend in Renderers ) {
      rend.enabled = isVisible;
    }
    if (RendSettings.blobShadowRenderer)
      RendSettings.blobShadowRenderer.enabled = isVisible;
  }

  /// <summary>
  /// SetPropertyBlock replaces the renderer's whole block, so a renderer that has any material with
  /// _EmissionCol ends with a single block carrying the rarity colour. The block tints without
  /// changing the material assets.
  /// </summary>
  public void RefreshRendererPropertyBlock( Renderer renderer ) {
    foreach( Material m in renderer.sharedMaterials ) {
      if( m != null && m.HasProperty( "_EmissionCol" ) ) {
        MaterialPropertyBlock propBlock = new MaterialPropertyBlock();
        propBlock.SetColor( "_EmissionCol", RarityColor );
        renderer.SetPropertyBlock( propBlock );
      }
    }
  }

  /// <summary>
  /// Looks only on the skin's root object; the children variant below also searches the hierarchy
  /// beneath it.
  /// </summary>
  public T GetComponentFromSkin<T>() where T : Component {
    return skin.GetComponent<T>();
  }

  public T GetComponentInChildrenFromSkin<T>() where T : Component {
    return skin.GetComponentInChildren<T>();
  }


  /// <summary>
  /// Copies the RGB of the buff colours onto _Color and _ColorAdd of every material and keeps each
  /// material's own alpha, so fades driven by alpha survive tinting. For example, before
  /// (1,1,1,0.4) and buff (1,0,0,1) give (1,0,0,0.4). A write is skipped when RGB already matches.
  /// Reading .materials gives per-renderer copies, so other instances sharing the asset are
  /// unaffected.
  /// </summary>
  protected void SetColorDiscardAlpha(Color buffColor, Color buffColorAdd){
    Material[] materials = RendSettings.mainRenderer.materials;
    foreach( Material material in materials ) {
      if( material.HasProperty( "_Color" ) ) {
        Color before = material.GetColor( "_Color" );
        if (before.r != buffColor.r || before.g != buffColor.g || before.b != buffColor.b) {
          material.SetColor( "_Color", new Color( buffColor.r, buffColor.g, buffColor.b, before.a ));
        }
      }
      if( material.HasProperty( "_ColorAdd" ) ) {
        Color before = material.GetColor( "_ColorAdd" );
        if (before.r != buffColorAdd.r || before.g != buffColorAdd.g || before.b != buffColorAdd.b) {
          material.SetColor( "_ColorAdd", new Color( buffColorAdd.r, buffColorAdd.g, buffColorAdd.b, before.a ));
        }
      }
    }
    foreach( Renderer otherRenderer in RendSettings.otherRenderers ) {
      foreach( Material m in otherRenderer.materials ) {
        if( m.HasProperty( "_Color" ) ) {
          Color before = m.GetColor( "_Color" );
          if (before.r != buffColor.r || before.g != buffColor.g || before.b != buffColor.b) {
            m.SetColor( "_Color", new Color( buffColor.r, buffColor.g, buffColor.b, before.a ));
          }
        }
        if( m.HasProperty( "_ColorAdd" ) ) {
          Color before = m.GetColor( "_ColorAdd" );
          if (before.r != buffColorAdd.r || before.g != buffColorAdd.g || before.b != buffColorAdd.b) {
            m.SetColor( "_ColorAdd", new Color( buffColorAdd.r, buffColorAdd.g, buffColorAdd.b, before.a ));
          }
        }
      }
    }
  }

  /// <summary>
  /// Restores the snapshots from LoadSkin, pairing other renderer ri with the ri-th inner snapshot
  /// list.
  /// </summary>
  public void ResetMaterials() {
    Material[] materials = RendSettings.mainRenderer.materials;
    ResetColor( materials, originMainMaterialsColors, originMainMaterialsColorAdds );

    Renderer[] otherRenderers = RendSettings.otherRenderers;
    for( int ri = 0; ri < otherRenderers.Length; ri++ ) {
      Material[] otherMaterials = otherRenderers[ ri ].materials;
      List<Color> originOtherMaterialsColor = originOtherMaterialsColors[ ri ];
      List<Color> originOtherMaterialsColorAdd = originOtherMaterialsColorAdds[ ri ];
      ResetColor( otherMaterials, originOtherMaterialsColor, originOtherMaterialsColorAdd );
    }
  }

  /// <summary>
  /// Unity stops coroutines on disable, so the blink handle is cleared here or no blink could ever
  /// start again. Heroes are excluded from forcing the blob shadow on. Body materials left on the
  /// see-through shader by a previous fade-out get full visibility. Before Initialize, Entity is
  /// null and Spawn does nothing; LoadSkin then starts the spawn itself.
  /// </summary>
  protected virtual void OnEnable() {
    hitBlinkCoroutine = null;
    //ホバー時用のblobShadowは消されないので常に表示する。
    if (RendSettings != null && RendSettings.blobShadowRenderer != null && !(Entity is Hero))
      RendSettings.blobShadowRenderer.enabled = true;
    if( bodyMaterials != null ) {
      foreach( Material bodyMaterial in bodyMaterials ) {
        if( ( bodyMaterial.shader == deadBodyShader )) {
          bodyMaterial.SetFloat( "_Visibility", 1.0f );
        }
      }
    }
    Spawn();
  }

  /// <summary>
  /// Zeroes _HitBlinkPower so a blink cut short by disabling does not leave the body lit. The
  /// property is checked on the shared materials and written through the instanced ones.
  /// </summary>
  protected virtual void OnDisable() {
    if( Renderers != null ) {
      foreach( Renderer r in Renderers ) {
        if( r == null ) {
          continue;
        }
        for( int i = 0; i < r.sharedMaterials.Length; i++ ) {
          if( r.sharedMaterials[ i ] != null && r.sharedMaterials[ i ].HasProperty( "_HitBlinkPower" ) ) {
            r.materials[ i ].SetFloat( "_HitBlinkPower", 0.0f );
          }
        }
      }
    }
  }

  /// <summary>
  /// With several skin names, the level cycles through them; for example 3 names at level 4 pick
  /// index (4-1)%3 = 0. Enemies of the local player's team try the "Enemy"-suffixed prefab first
  /// when the entity asks for it, and fall back to the plain package when that returns null.
  /// </summary>
  protected void LoadSkin() {
    string package =  Entity.InitData.skinNames.Count > 0 ? Entity.InitData.skinNames[( Entity.Level - 1 ) % Entity.InitData.skinNames.Count ] : Entity.PackageName;
    if( Player.LocalPlayer.Team != Entity.Player.Team && Entity.InitData.usesEnemySkin ) {
      skin = AssetPool.LoadPrefabInstance<EntitySkin>( package + "Enemy", Entity.Position, Quaternion.identity, true );
    }
    if( skin == null ) {
      skin = AssetPool.LoadPrefabInstance<EntitySkin>( package, Entity.Position, Quaternion.identity, false );
    }

    skin.transform.parent = transform;
    skin.transform.ResetLocals();
    animSettings    = skin.animSettings;
    rendSettings    = skin.rendererSettings;
    audioSettings   = skin.audioSettings;
    vfxSettings     = skin.vfxSettings;

    // Set ancient material forcibly.
    if( Entity.Rarity == Rarity.Ancient && rendSettings.forceAncientMaterial != null ) {
      RendSettings.mainRenderer.sharedMaterial = rendSettings.forceAncientMaterial;
    }

    // These constructor arguments are only capacities; the lists start empty and are filled by the
    // loops below.
    originMainMaterialsColors = new List<Color>( skin.rendererSettings.mainRenderer.sharedMaterials != null ? skin.rendererSettings.mainRenderer.sharedMaterials.Length : 0 );
    originMainMaterialsColorAdds = new List<Color>( originMainMaterialsColors.Count );
    originOtherMaterialsColors = new List<List<Color>>( skin.rendererSettings.otherRenderers.Length );
    originOtherMaterialsColorAdds = new List<List<Color>>( originOtherMaterialsColors.Count );

    Renderer mainRenderer = RendSettings.mainRenderer;
    // One snapshot entry per main material index, which is the index ResetColor uses later.
    for( int mi = 0; mi < mainRenderer.materials.Length; mi++ ) {
      originMainMaterialsColors.Add( mainRenderer.materials[ mi ].HasProperty( "_Color" ) ? mainRenderer.materials[ mi ].GetColor( "_Color" ) : new Color( 1.0f, 1.0f, 1.0f, 1.0f ) );
      originMainMaterialsColorAdds.Add( mainRenderer.materials[ mi ].HasProperty( "_ColorAdd" ) ? mainRenderer.materials[ mi ].GetColor( "_ColorAdd" ) : new Color( 0.0f, 0.0f, 0.0f, 0.0f ) );
    }
    RefreshRendererPropertyBlock( mainRenderer );

    // Null renderers add no inner list and null materials add no entry; every non-null renderer
    // still gets its rarity property block.
    for( int rI = 0; rI < skin.rendererSettings.otherRenderers.Length; rI++ ) {
      Renderer other = skin.rendererSettings.otherRenderers[ rI ];
      if( other != null && other.materials != null ) {
        List<Color> otherMaterialsColors = new List<Color>( other.materials.Length );
        List<Color> otherMaterialsColorAdds = new List<Color>( other.materials.Length );
        for( int mI = 0; mI < other.materials.Length; mI++ ) {
          if( other.materials[ mI ] == null ) {
            continue;
          }
          otherMaterialsColors.Add( other.materials[ mI ].HasProperty( "_Color" ) ? other.materials[ mI ].GetColor( "_Color" ) : new Color( 1.0f, 1.0f, 1.0f, 1.0f ) );
          otherMaterialsColorAdds.Add( other.materials[ mI ].HasProperty( "_ColorAdd" ) ? other.materials[ mI ].GetColor( "_ColorAdd" ) : new Color( 0.0f, 0.0f, 0.0f, 0.0f ) );
        }
        originOtherMaterialsColors.Add( otherMaterialsColors );
        originOtherMaterialsColorAdds.Add( otherMaterialsColorAdds );
      }
      if( other != null ) {
        RefreshRendererPropertyBlock( other );
      }
    }


    //素体のマテリアル格納用の変数を初期化。素体のみ透過した際に見えるシェーダーを使用
    //素体のマテリアルの取得
    bodyMaterials = GetBodyMaterials( skin );
    // With no body materials, originalShader keeps its earlier value, and the else branch below
    // picks the plain see-through shader.
    if( bodyMaterials.Count > 0 ) {
      originalShader = bodyMaterials[ 0 ].shader;
    }
    // The additive check must come first because its name also contains the shorter masked name,
    // which would otherwise match first.
    if (originalShader != null && originalShader.name.Contains("OpaqueUnlitOutlineAMaskedAddtive"))
    {
      deadBodyShader = Shader.Find(characterDeadBodyShaderNameEmitAddtive);
    }
    else if( originalShader != null && originalShader.name.Contains( "OpaqueUnlitOutlineAMasked" ) ) {
      deadBodyShader = Shader.Find( characterDeadBodyShaderNameEmitBlend );
    }
    else
    {
      deadBodyShader = Shader.Find(characterDeadBodyShaderName);
    }


    // Keyed by attack type; a later entry with the same type overwrites an earlier one.
    AttackViewInfos = new Dictionary<AttackType, AttackViewInfo>();
    
    foreach (var i in skin.animSettings.attackViews)
      AttackViewInfos[i.type] = i;

    // Starts the spawn fade-in now that the body materials and see-through shader are known.
    Spawn();
  }

  protected virtual void Update() {
  }

  /// <summary>
  /// The body materials are per-renderer copies made by .materials, so they are destroyed here with
  /// the view. Unsubscribing needs the same handlers that EventsRegister added.
  /// </summary>
  protected virtual void OnDestroy() {
    for( int i = 0; bodyMaterials != null && i < bodyMaterials.Count; i++ ) {
      Object.Destroy( bodyMaterials[ i ] );
      bodyMaterials[ i ] = null;
    }

    if( Entity ) {
      EventsRegister( Entity, false );
    }
  }

  /// <summary>
  /// OnDeath runs only on a real transition into Dead, while the animator state is set on every
  /// call, using the state's integer value as the animator state index.
  /// </summary>
  protected virtual void OnStateChanged( Entity target, EntityState before, EntityState after ) {
    if( after == EntityState.Dead && after != before ) {
      OnDeath();
    }
    if( AnimController != null ) {
      AnimController.SetState( (int)after, 1.0f, -1 );
      UpdateAnimationSpeed();
    }
  }

  /// <summary>
  /// Resets the animator speed to 1; it is virtual so that subclasses can set other speeds.
  /// </summary>
  public virtual void UpdateAnimationSpeed() {
    if( Entity.showLog ) {
      this.Log( "SetSpeed 05: {0} > {1}", AnimController.CurrentAnimationState.speed, 1 );
    }
    AnimController.SetSpeed( 1f );
  }
  /// <summary>
  /// Plays the death sound, releases every attached buff effect, spawns the death effect, and then
  /// runs the extra death effect either after the configured delay or straight away.
  /// </summary>
  protected virtual void OnDeath() {
    if( audioSettings != null && audioSettings.death != null ) {
      AudioPool.instance.PlayEvent( audioSettings.death, Entity.Trans.position, float.PositiveInfinity );
    }

    var it = visualBuffs.GetEnumerator();
    while(it.MoveNext()) {
      it.Current.Value.Release();
    }
    visualBuffs.Clear();

    if( vfxSettings.onDeathVFX ) {
      FXPoolController.CreateFxEffect<Transform>( vfxSettings.onDeathVFX, FXPoolController.Transform, Entity.Position, Entity.Trans.rotation, -1 );
    }
    if (vfxSettings.additionalOnDeathFXDelay > 0.0f) {
      StartCoroutine(AdditionalOnDeathCoroutine());
    }
    else {
      AdditionalOnDeathFXAfterDelay();
    }
  }


  /// <summary>
  /// Each over-time damage instance spawns the skill's DPS effect, and any other instance marks the
  /// hit as direct. The sound and hit effect need positive damage, a living victim and a direct
  /// part; the effect is also throttled, so with interval 0.5 and the last effect at 10.0 a hit at
  /// 10.4 is skipped and one at 10.6 plays. The blink needs only positive damage, so pure damage
  /// over time blinks too.
  /// </summary>
  protected virtual void OnHandleHit( SkillOwner attacker, Entity victim, DamageInstance[] dmg, float finalDmg, Skill skill, Core.InGameControllers.HitAttribute attribute ) {
    bool finishOther = false;
    for( int i = 0; i < dmg.Length; i++ ) {
      DamageInstance instance = dmg[ i ];
      if( ( instance.attribute & DamageAttribute.OverTime ) == DamageAttribute.OverTime ) {
        if( skill is IHasDpsVisualEffect dpsVisualEffect && dpsVisualEffect.DpsVFX != null ) {
          FXPoolController.CreateFxEffect<Transform>( dpsVisualEffect.DpsVFX, FXPoolController.Transform, Entity.Position, Quaternion.identity );
        }
      } else {
        finishOther = true;
      }
    }
    if( finalDmg > 0.0f ) {
      if( victim.Life>0 && finishOther ) {
        if (audioSettings != null && audioSettings.handleHit != null) {
          AudioPool.instance.PlayEvent(audioSettings.handleHit, Entity.Trans, float.PositiveInfinity);
        }
        if (vfxSettings.handleHitEffect != null && lastHandleHitFXTime + vfxSettings.handleHitFXInterval < Time.time) {
          FXPoolController.CreateFxEffect<Transform>( vfxSettings.handleHitEffect, FXPoolController.Transform, Entity.ShootTargetPos, Entity.Trans.rotation );
          lastHandleHitFXTime = Time.time;
        }
      }
      if (hitBlinkCoroutine == null && Entity.gameObject.activeInHierarchy) {
        hitBlinkCoroutine = StartCoroutine(HitBlinkCoroutine());
      }
    }
  }

  /// <summary>
  /// Shows the blob shadow again and fires the triggered animation.
  /// </summary>
  void OnTrapTrigger( Entity trap, List<Entity> triggerSources ) {
    if (skin.rendererSettings.blobShadowRenderer != null) skin.rendererSettings.blobShadowRenderer.gameObject.SetActive( true );
    AnimController.SetTrigger( AnimationTrigger.IsTriggered );
  }

  /// <summary>
  /// Collects the instanced materials whose shader name contains the opaque character shader name.
  /// It reads the skin field rather than the parameter, and it assigns bodyMaterials itself as well
  /// as returning the list.
  /// </summary>
  List<Material> GetBodyMaterials( EntitySkin skin ) {
    bodyMaterials = new List<Material>();
    foreach( Material mat in this.skin.rendererSettings.mainRenderer.materials) {
      if( mat.shader.name.Contains( characterOpaqueShaderName ) ) {
        bodyMaterials.Add( mat );
      }
    }
    foreach( Renderer otherRenderer in this.skin.rendererSettings.otherRenderers) {
      if( otherRenderer == null ) {
        continue;
      }
      foreach( Material mat in otherRenderer.materials ) {
        if( mat.shader.name.Contains( characterOpaqueShaderName ) ) {
          bodyMaterials.Add( mat );
        }
      }
    }
    return bodyMaterials;
  }

  /// <summary>
  /// Heroes and bosses appear at once without the flicker.
  /// </summary>
  void Spawn() {
    if( Entity != null && !Entity.IsHero && !Entity.IsBoss ) {
      StartCoroutine( Spawn_Coroutine() );
    }
  }
  
  /// <summary>
  /// For 1 s the body uses the see-through shader with visibility 0.5 + 0.25·sin(π·t/0.125), which
  /// cycles between 0.25 and 0.75 every 0.25 s. At t = 0.0625 this gives 0.75, and at 0.1875 it
  /// gives 0.25. After the loop visibility returns to 1 and the original shader is restored.
  /// </summary>
  IEnumerator Spawn_Coroutine() {
    float startTime = Time.time;
    float endTime   = Time.time + 1.0f;
    if( bodyMaterials == null ) {
      bodyMaterials = GetBodyMaterials( skin );
    }
    foreach( Material bodyMaterial in bodyMaterials ) {
      bodyMaterial.shader = deadBodyShader;
      bodyMaterial.SetFloat( "_Visibility", 0.0f );
    }
    while( Time.time < endTime ) {
      float progress = ( Time.time - startTime ) / ( spawnBlinkTime );
      float alpha = Mathf.Sin( 3.1415f * progress )*0.25f+0.5f;

      foreach( Material bodyMaterial in bodyMaterials ) {
        bodyMaterial.SetFloat( "_Visibility", alpha );
      }
      yield return null;
    }
    foreach( Material bodyMaterial in bodyMaterials ) {
      bodyMaterial.SetFloat( "_Visibility", 1.0f );
      bodyMaterial.shader = originalShader;
  }

  }

/// <summary>
/// Spawns the final effect, clears buffs and colours through Reset, then deactivates the view so it
/// can be reused.
/// </summary>
void OnCompletlyDisappear(Entity entity)
    {
        if (vfxSettings.onCompletelyDisappearVFX)
        {
            FXPoolController.CreateFxEffect<Transform>(vfxSettings.onCompletelyDisappearVFX, FXPoolController.Transform, entity.Position, entity.Trans.rotation);
        }

        Reset();

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Without a see-through shader the body cannot fade, so the view is hidden at once. Otherwise
    /// visibility falls linearly from 1 to 0; with duration 2 it is 0.75 after 0.5 s. Materials
    /// stay on the see-through shader afterwards, and OnEnable and Spawn deal with that when the
    /// view is reused.
    /// </summary>
    IEnumerator OnStartDisappearCoroutine( float duration ) {
    if( deadBodyShader == null ) {
      gameObject.SetActive( false );
      yield break;
    }
    float fadeTimer = duration;
    foreach( Material bodyMaterial in bodyMaterials ) {
      bodyMaterial.shader = deadBodyShader;
      bodyMaterial.SetFloat( "_Visibility", 1.0f );
    }
    while( fadeTimer > 0 ) {
      foreach( Material bodyMaterial in bodyMaterials ) {
        bodyMaterial.SetFloat( "_Visibility", fadeTimer / duration );
      }
      fadeTimer -= Time.deltaTime;
      yield return null;
    }
    foreach( Material bodyMaterial in bodyMaterials ) {
      bodyMaterial.SetFloat( "_Visibility", 0.0f );
    }
  }

  /// <summary>
  /// Waits the configured delay in seconds before the extra death effect.
  /// </summary>
  IEnumerator AdditionalOnDeathCoroutine() {
    var delay = new WaitForSeconds(vfxSettings.additionalOnDeathFXDelay);
    yield return delay;
    AdditionalOnDeathFXAfterDelay();
  }

  /// <summary>
  /// A non-zero offset is in the entity's local space, so TransformPoint turns it into a world
  /// position that follows the entity's rotation; the rotation is always taken from the configured
  /// Euler angles. Traps are also shown as disarmed.
  /// </summary>
  void AdditionalOnDeathFXAfterDelay()
  {
    if (RendSettings != null && RendSettings.blobShadowRenderer != null)
      RendSettings.blobShadowRenderer.enabled = false;

    if (vfxSettings.additionalOnDeathVFX != null)
    {
      if (vfxSettings.additionalOnDeathFXOffset != Vector3.zero)
      {
        FXPoolController.CreateFxEffect<Transform>(vfxSettings.additionalOnDeathVFX, FXPoolController.Transform, Entity.Trans.TransformPoint(vfxSettings.additionalOnDeathFXOffset), Quaternion.Euler(vfxSettings.additionalOnDeathFXRotation));
      }
      else
      {
        FXPoolController.CreateFxEffect<Transform>(vfxSettings.additionalOnDeathVFX, FXPoolController.Transform, Entity.Position, Quaternion.Euler(vfxSettings.additionalOnDeathFXRotation));
      }
    }

    if (Entity.IsTrap)
    {
      skin.SetupTrapVisualState(false);
    }
  }

  /// <summary>
  /// Entry i of each snapshot list must match material i, since the lists are indexed directly.
  /// </summary>
  void ResetColor( Material[] materials, List<Color> originMulColor, List<Color> originAddColor ) {
    for( int i = 0; i < materials.Length; i++ ) {
      if( materials[ i ].HasProperty( "_Color" ) ) {
        materials[ i ].SetColor( "_Color", originMulColor[ i ] );
      }
      materials[ i ].SetColor( "_ColorAdd", originAddColor[ i ] );
    }
  }

  /// <summary>
  /// Only materials whose shader has _HitBlinkPower are collected. Strength is 0.5·sin(π·t/0.25): 0
  /// at the start, 0.5 at 0.125 s, and back to 0 at 0.25 s. While the entity is dead, progress
  /// stays at 0.5, so the strength holds at 0.5 until the time runs out. Everything is zeroed at
  /// the end and the handle is cleared.
  /// </summary>
  IEnumerator HitBlinkCoroutine() {
    float startTime = Time.time;
    float endTime   = Time.time + hitBlinkTime;
    List<Material> materials = new List<Material>();
    foreach( Renderer r in Renderers ) {
      for( int i = 0; i < r.sharedMaterials.Length; i++ ) {
        if( r.sharedMaterials[ i ].HasProperty( "_HitBlinkPower" ) ) {
          materials.Add( r.materials[ i ] );
        }
      }
    }

    while( Time.time < endTime ) {
      float progress = ( Time.time - startTime ) / (hitBlinkTime);
      if( Entity.State == EntityState.Dead ) {
        progress = 0.5f;
      }
      float alpha = Mathf.Sin( 3.1415f * progress ) * 0.5f;
      hitBlinkValue = alpha;
      foreach( Material m in materials ) {
        if( m != null ) {
          m.SetFloat( "_HitBlinkPower",alpha );
        }
      }
      yield return null;
    }

    hitBlinkValue = 0f;
    foreach( Material m in materials ) {
      if( m != null ) {
        m.SetFloat( "_HitBlinkPower",0.0f );
      }
    }
    hitBlinkCoroutine = null;
  }

  /// <summary>
  /// StartCoroutine cannot run on an inactive object, so an inactive view skips the fade.
  /// </summary>
  void OnStartDisappear( Entity entity, float duration ) {
    if( gameObject.activeInHierarchy ) {
      StartCoroutine(OnStartDisappearCoroutine(duration));
    }
  }

  /// <summary>
  /// Only for heroes: builds a 20×20 quad on the XZ plane, raised 0.1 above the entity's transform,
  /// with the skin's range material, and leaves it hidden.
  /// </summary>
  void GenerateRangeMesh() {
    if (Entity is Core.InGameModels.Hero) {
      var hero = Entity as Core.InGameModels.Hero;
      Mesh mesh = new Mesh() {
        vertices = new[]{
          new Vector3( -10f, 0f, -10f ),
          new Vector3( -10f, 0f, 10f ),
          new Vector3( 10f, 0f, 10f ),
          new Vector3( 10f, 0f, -10f )
        },
        triangles = new[]{
          0,1,2,
          2,3,0
        },
        uv = new[] {
          new Vector2( 0, 0 ),
          new Vector2( 0, 1 ),
          new Vector2( 1, 1 ),
          new Vector2( 1, 0 )
        }
      };
      mesh.RecalculateNormals();
      mesh.RecalculateBounds();
      var meshObj = new GameObject( "Range" );
      MeshFilter filter = meshObj.AddComponent<MeshFilter>();
      filter.mesh = mesh;
      meshObj.transform.parent = Entity.Trans;
      meshObj.transform.localPosition = new Vector3( 0.0f, 0.1f, 0.0f );
      meshObj.transform.localRotation = Quaternion.identity;
      rangeRenderer = meshObj.AddComponent<MeshRenderer>();
      rangeRenderer.material = skin.rendererSettings.rangeMaterial;
      if (rangeRenderer) rangeRenderer.gameObject.SetActive( false );
    }
  }

  /// <summary>
  /// Adding and removing use the same handler set, so the two branches must stay in step. The trap
  /// subscription depends on IsTrap at the time of the call.
  /// </summary>
  void EventsRegister( Entity entity, bool register = true ) {
      if( register ) {
      entity.onStateChanged       += OnStateChanged;
      entity.onHandleHit          += OnHandleHit;
      entity.onStartDisappear     += OnStartDisappear;
      entity.onCompletlyDisappear += OnCompletlyDisappear;
      entity.onSkillWithBuffChanged += OnSkillWithBuffChanged;
      if (entity.IsTrap) entity.onTriggered += OnTrapTrigger;
    } else {
      entity.onStateChanged           -= OnStateChanged;
      entity.onHandleHit              -= OnHandleHit;
      entity.onStartDisappear         -= OnStartDisappear;
      entity.onCompletlyDisappear     -= OnCompletlyDisappear;
      entity.onSkillWithBuffChanged   -= OnSkillWithBuffChanged;
      if (entity.IsTrap) entity.onTriggered -= OnTrapTrigger;
    }
  }

  /// <summary>
  /// Three independent parts. Only one animate-buff coroutine runs at a time: a new buff stops the
  /// old one, and a removal stops it and resets the animation. Colour buffs form a stack where the
  /// newest remaining one wins; after adding A and then B, B shows, removing B shows A again, and
  /// removing A restores the original colours. Visual buffs keep one effect per skill.
  /// </summary>
  void OnSkillWithBuffChanged( Entity source, ScriptableSkill skill, bool isAdding ) {
    if (skill == null) {
      return;
    }
    if (skill.hasAnimateBuff) {
      if (animateBuffCoroutine != null) {
        StopCoroutine(animateBuffCoroutine);
        animateBuffCoroutine = null;
        if (!isAdding)
          ScriptedAnimation.Reset( source.gameObject, skill.buffScriptAnimation );
        }
      if (isAdding) {
        animateBuffCoroutine = StartCoroutine(ScriptedAnimation.Animate( source.gameObject, skill.buffScriptAnimation ));
      }
    }

    if (skill.hasColorBuff) {
      if (isAdding) {
        colorBuffs.Add(skill);
        SetColorDiscardAlpha(skill.buffMultiplicativeColor, skill.buffAdditiveColor);
      }
      else
      {
        colorBuffs.Remove(skill);
        var from = colorBuffs.LastOrDefault();
        if (from != null){
          SetColorDiscardAlpha(from.buffMultiplicativeColor, from.buffAdditiveColor);
        }
        else {
          ResetMaterials();
        }
      }
    }

    if (skill.hasvisualBuff) {
      if (isAdding) {
        // Matching by PrecomputedHashCode lets a re-added buff reuse its existing effect instead
        // of spawning a second one.
        var index = visualBuffs.FindIndex(x => x.Key.PrecomputedHashCode == skill.PrecomputedHashCode);
        Autodestroy buffEffect = null;
        if (index >= 0) {
          buffEffect = visualBuffs[index].Value;
          visualBuffs.RemoveAt(index);
        }

        // Character is also the default when the spawn place matches none of the cases.
        Vector3 targetPos = Entity.Position;
        switch (skill.buffEffectSpawnPlace) {
          case BuffSpawnPlace.Character:
            targetPos = Entity.Position;
            break;
          case BuffSpawnPlace.OverHead:
            targetPos = Entity.EntityView.HealthBarOriginPos;
            break;
          case BuffSpawnPlace.ShootTarget:
            targetPos = Entity.ShootTargetPos;
            break;
        }

        // A new effect keeps its world position when parented, and KeepAlive stops it from
        // destroying itself while the buff lasts.
        if (buffEffect == null) {
          Transform parentedObject = FXPoolController.CreateFxEffect<Transform>(skill.buffVisualEffect, FXPoolController.Transform, targetPos, Quaternion.identity);
          parentedObject.SetParent(source.transform, true);

          buffEffect = parentedObject.GetComponent<Autodestroy>();
          if (buffEffect != null)
            buffEffect.KeepAlive();
        } else {
          buffEffect.transform.SetParent(source.transform, true);
        }

        if (buffEffect != null) {
          visualBuffs.Add(new KeyValuePair<ScriptableSkill, Autodestroy>(skill, buffEffect));
        } else {
          Debug.LogError("Particle without auto destroy script");
        }
      }
      else {
        // Searches from the end and releases only the first entry whose skill is this exact
        // instance.
        for (int i = visualBuffs.Count - 1; i >= 0; --i) {
          var keyValue = visualBuffs[i];
          if (keyValue.Key == skill) {
            keyValue.Value.Release();

            visualBuffs.RemoveAt(i);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Returns a view that is about to be deactivated to its base look: effects released, colour
  /// stack emptied, colours restored and renderers shown.
  /// </summary>
  private void Reset()
  {
    var it = visualBuffs.GetEnumerator();
    while (it.MoveNext())
    {
      it.Current.Value.Release();
    }
    visualBuffs.Clear();

    colorBuffs.Clear();
    ResetMaterials();
    SetVisualPartVisibile(true);
  }

  /// <summary>
  /// Filled from the skin's attack views in LoadSkin, and null before a skin has loaded.
  /// </summary>
  public Dictionary<AttackType, AttackViewInfo> AttackViewInfos { get; private set; }

  /// <summary>
  /// Lists the attack types that the skin has view data for.
  /// </summary>
  protected IEnumerable<AttackType> AnimationAttackTypes => AttackViewInfos.Keys;
}
