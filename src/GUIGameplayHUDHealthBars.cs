/*
 * Drives the two health plates of the gameplay HUD: one for the local player's directly controlled
 * attacker (the hero) and one for the enemy's (the guardian). Start zeroes both bars, subscribes
 * to heal and hit events, waits for the game setup, builds per-plate icon and level materials,
 * starts a per-frame distance check and finally plays the icon show animation. The hero plate is
 * revealed when the portal finishes becoming visible, and the guardian plate when the hero gets
 * within targetDisFromGuardian on x. Each reveal slides the bar out, waits, then fills it from 0
 * to 1; a heal or hit cuts that short and shows the real life fraction. Values reach the view
 * through notifying properties.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.InGameModels;
using Core;
using Core.Enums;
using Core.InGameControllers;
using Core.InGameModels;
using Core.InGameModels.Skills;
using UIPro;
using UnityEngine;

public class GUIGameplayHUDHealthBars : GUIViewModel
{
	/// <summary>
	/// Format for the percentage text; the argument is an already scaled integer, so 75 renders as
	/// "75%".
	/// </summary>
	private const string HP_PERCENTAGE_TEMPLATE = "{0}%";

	/// <summary>
	/// Animator state played by ShowAllIcons.
	/// </summary>
	private const string ICONS_SHOW_ANIM_NAME = "HPBarShow";
	/// <summary>
	/// For ordinary packages, GetIcon builds the icon asset name as prefix + package name + suffix.
	/// </summary>
	private const string ICON_NAME_PREFIX = "GameplayIcon_";
	private const string ICON_NAME_SUFFIX = "_Ignored";

	/// <summary>
	/// Packages whose name contains this part share one fixed icon instead of a per-package one;
	/// the mini boss pair below works the same way.
	/// </summary>
	private const string DRAGON_EGG_PART = "DragonEgg";
	private const string DRAGON_EGG_ICON_NAME = "GameplayIcon_DragonEgg_Ignored";

    private const string MINI_BOSS_PART = "MiniBoss";
	private const string MINI_BOS_ICON_NAME = "GameplayIcon_MiniBoss_Ignored";

    [SerializeField] private ProImage heroIcon;
	[SerializeField] private ProImage heroBar;
	[SerializeField] private ProImage heroLevel;

    [SerializeField] private ProImage guardianIcon;
	[SerializeField] private ProImage guardianBar;
	[SerializeField] private ProImage guardianLevel;

	[SerializeField] private GameObject bossLevelIcon;

	[SerializeField] private Animator UIAnimator;

	/// <summary>
	/// Templates only; each setup method instantiates a new Material from them, so the offsets and
	/// colors set per plate do not touch the shared asset.
	/// </summary>
	[SerializeField] private Material iconMatrerial;
	[SerializeField] private Material levelIconMatrerial;

	/// <summary>
	/// Seconds Start waits after setup before playing the icon animation.
	/// </summary>
	[SerializeField] private float initDelay;
	/// <summary>
	/// Horizontal distance at or below which the guardian plate is revealed.
	/// </summary>
	[SerializeField] private float targetDisFromGuardian;

    public GameObject vampireHeroIconGlow;
    public GameObject heroHealthBarGlow;

	/// <summary>
	/// Texture offsets into the number texture, laid out as 5 columns and 4 rows. A 1-based id
	/// picks column (id-1)%5 and row (id-1)/5, so ids 1 to 20 fit. Example: id 7 gives column 1 and
	/// row 1, which is offset (0.175, 0.6).
	/// </summary>
	private float[] XOffsets = new float[] { -0.025f, 0.175f, 0.375f, 0.575f, 0.775f };
	private float[] YOffsets = new float[] { 0.8f, 0.6f, 0.39f, 0.2f };

	private Entity heroEntity;
	/// <summary>
	/// Last measured x distance between hero and guardian; it is updated only until the guardian
	/// plate shows.
	/// </summary>
	private float currentDistanceToGuardian;

	/// <summary>
	/// Set once the matching reveal starts; guardianHPBarVisible also ends the distance check loop.
	/// </summary>
	private bool heroHPBarVisible;
	private bool guardianHPBarVisible;

	/// <summary>
	/// Handles to running coroutines, kept so that a new start or a life change can stop the
	/// previous one.
	/// </summary>
	private Coroutine checkDistanceRoutine;
	private Coroutine heroAanimationRoutine;
	private Coroutine guardianAnimationRoutine;

	#region Bars Animation References

	[Space(15)]
	[Header("Bars Animation References")]
	[SerializeField] private RectTransform heroBarParentRect;
	[SerializeField] private RectTransform heroBarRect;
	[SerializeField] private RectTransform guardianBarParentRect;
	[SerializeField] private RectTransform guardianBarRect;
	[SerializeField] private float barSlideAnimTime;
	[SerializeField] private float animDelay;
	[SerializeField] private float barFillAnimTime;

	/// <summary>
	/// Slide animation widths: bars grow from startBarWidth (0) to their parent's width, which is
	/// captured in Start.
	/// </summary>
	private float startBarWidth;
	private float targetHeroBarWidth;
	private float targetGuardianBarWidth;

	#endregion
	/// <summary>
	///     This variable holds the current hero health percentage in the 0-1 percentage range
	/// </summary>
	private float heroHealthPercentage;

	/// <summary>
	///     This variable holds the current guardian health percentage in the 0-1 percentage range
	/// </summary>
	private float guardianHealthPercentage;

	/// <summary>
	///     This variable holds the current hero health value in the string format
	/// </summary>
	private string heroHealthPercentageText;

	/// <summary>
	///     This variable holds the current guardian health value in the string format
	/// </summary>
	private string guardianHealthPercentageText;

	public Entity HeroEntity
	{
		get { return heroEntity; }
	}

	public float CurrentDistanceToGuardian
	{
		// Reports 0 until Start has assigned the hero entity.
		get { return (heroEntity != null) ? currentDistanceToGuardian : 0.0f; }
	}

	protected IEnumerator Start()
	{
		heroHPBarVisible = false;
		guardianHPBarVisible = false;

		// Bars start empty; the target widths come from the parent rects, so each bar slides out
		// to fill its parent.
		heroBar.fillAmount = 0.0f;
		guardianBar.fillAmount = 0.0f;
		startBarWidth = 0.0f;
		targetHeroBarWidth = heroBarParentRect.sizeDelta.x;
		targetGuardianBarWidth = guardianBarParentRect.sizeDelta.x;

		// Subscribes before waiting for the game setup, so both players and their attackers must
		// already exist here.
		RegisterToEvents();

		// Polls once per frame until GameplayManager has a game setup.
		while (GameplayManager.instance.GameSetup == null)
		{
			yield return null;
		}

		// In PvE the guardian's level badge is hidden and the boss icon is shown in its place.
		bool isPVE = GameplayManager.instance.GameSetup.enemyMode == EnemyMode.PvE;

		guardianLevel.gameObject.SetActive(!isPVE);
		bossLevelIcon.SetActive(isPVE);

		// Icons are set up first because the level badges are positioned using the icon texture
		// width.
		Texture heroTex = SetupHeroIcon();
		SetupHeroLevel(heroTex);

		Texture guardianTex = SetupGuardianIcon();
		SetupGuardianLevel(guardianTex);

		// Cached for the distance check and for the HeroEntity property.
		heroEntity = Player.LocalPlayer.DirectControllAttacker;

		// Stops any earlier distance check so that only one runs.
		if (checkDistanceRoutine != null)
		{
			StopCoroutine(checkDistanceRoutine);
		}

		checkDistanceRoutine = StartCoroutine(CheckDistanceToEnd());

		yield return new WaitForSeconds(initDelay);
		ShowAllIcons();
	}

	private void RegisterToEvents()
	{
		PortalController.instance.onPortalStateChange += OnPortalStateChange;

		Player.LocalPlayer.DirectControllAttacker.onHandleHeal += OnHandleHeroHeal;
		Player.LocalPlayer.DirectControllAttacker.onHandleHit += OnHandleHeroHit;

		Player.EnemyPlayer.DirectControllAttacker.onHandleHeal += OnHandleGuardianHeal;
		Player.EnemyPlayer.DirectControllAttacker.onHandleHit += OnHandleGuardianHit;
	}

	/// <summary>
	/// The badge id comes from the guardian's Level, and the badge is tinted with the Ancient
	/// rarity color whatever the guardian's own rarity is. The badge and the boss icon are both
	/// moved to x = minus the guardian icon width.
	/// </summary>
	private void SetupGuardianLevel(Texture guardianTex)
	{
		guardianLevel.material = new Material(levelIconMatrerial);

		Rarity rarity = Player.EnemyPlayer.DirectControllAttacker.Rarity;
		int id = Player.EnemyPlayer.DirectControllAttacker.Level;
		Vector2 offset = new Vector2(XOffsets[(id - 1) % 5], YOffsets[Mathf.FloorToInt((id - 1) / 5)]);

		guardianLevel.material.SetTextureOffset("_NumbersTex", offset);
		guardianLevel.material.SetColor("_RarityColor", RarityToColor.Convert(Rarity.Ancient));
		// Turns off the shader's secondary number, so a single number is drawn.
		guardianLevel.material.DisableKeyword("USE_SECONDARY_NUMBER");
		guardianLevel.SetMaterialDirty();

		Vector2 pos = (guardianLevel.gameObject.transform as RectTransform).anchoredPosition;
		// Example: a 128-pixel-wide guardian icon puts both badges at x = -128.
		pos.x = -1 * guardianTex.width;
		(guardianLevel.gameObject.transform as RectTransform).anchoredPosition = pos;
		(bossLevelIcon.transform as RectTransform).anchoredPosition = pos;
	}

	/// <summary>
	/// Loads the guardian's icon by package name, sizes the icon rect to the texture's pixel size,
	/// and assigns the texture to a fresh material. The texture is returned so the level badge can
	/// be positioned against it.
	/// </summary>
	private Texture SetupGuardianIcon()
	{
		guardianIcon.material = new Material(iconMatrerial);

		guardianLevel.material = new Material(levelIconMatrerial);

		Texture guardianTex = GetIcon(Player.EnemyPlayer.DirectControllAttacker.PackageName);

		(guardianIcon.transform as RectTransform).sizeDelta = new Vector2(guardianTex.width, guardianTex.height);
		guardianIcon.material.SetTexture("_MainTex", guardianTex);
		guardianIcon.SetMaterialDirty();

		return guardianTex;
	}

	/// <summary>
	/// The hero's badge number comes from rarity rather than level: id = (int)rarity + 1, so the
	/// first rarity value maps to id 1 and offset (-0.025, 0.8).
	/// </summary>
	private void SetupHeroLevel(Texture heroTex)
	{
		heroLevel.material = new Material(levelIconMatrerial);

		Rarity rarity = Player.LocalPlayer.DirectControllAttacker.Rarity;
		int id = (int)rarity + 1;
		Vector2 offset = new Vector2(XOffsets[(id - 1) % 5], YOffsets[Mathf.FloorToInt((id - 1) / 5)]);

		heroLevel.material.SetTextureOffset("_NumbersTex", offset);
		heroLevel.material.DisableKeyword("USE_SECONDARY_NUMBER");
		heroLevel.material.SetColor("_RarityColor", RarityToColor.Convert(rarity));
		heroLevel.SetMaterialDirty();

		Vector2 pos = (heroLevel.gameObject.transform as RectTransform).anchoredPosition;
		// Shifts the badge by the icon width; without an icon texture the existing x is kept.
		pos.x = (heroTex != null) ? heroTex.width : pos.x;
		(heroLevel.gameObject.transform as RectTransform).anchoredPosition = pos;
	}

	/// <summary>
	/// Creates a fresh icon material and sizes the rect to the texture in pixels when both the
	/// texture and a RectTransform exist; the texture is assigned even when null.
	/// </summary>
	private Texture SetupHeroIcon()
	{
		heroIcon.material = new Material(iconMatrerial);

		Texture heroTex = GetIcon(Player.LocalPlayer.DirectControllAttacker.PackageName);

		if (heroTex != null)
		{
			RectTransform heroRect = heroIcon.transform as RectTransform;

			if (heroRect == null)
			{
				Debug.LogError("heroIcon does not have RectTransfrom component");
			}
			else
			{
				heroRect.sizeDelta = new Vector2(heroTex.width,
												 heroTex.height);
			}
		}

		heroIcon.material.SetTexture("_MainTex", heroTex);
		heroIcon.SetMaterialDirty();

		return heroTex;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Removes the portal subscription, guarded in case PortalController.instance is null at
		// teardown.
		if (PortalController.instance != null)
		{
			PortalController.instance.onPortalStateChange -= OnPortalStateChange;
		}
	}

	#region Animations - public

	/// <summary>
	/// Public entry points that forward to the private show routines; the bar ones restart their
	/// plate animation from the beginning.
	/// </summary>
	public void ShowIcons()
	{
		ShowAllIcons();
	}

	public void ShowHeroBar()
	{
		ShowHeroHPBar();
	}

	public void ShowGuardianBar()
	{
		ShowGuardianHPBar();
	}
    /// <summary>
    /// Toggles the hero icon glow and the health bar glow together.
    /// </summary>
    public void ShowVampireHeroGlow()
    {
        vampireHeroIconGlow.SetActive(true);
        heroHealthBarGlow.SetActive(true);
    }

    public void HideVampireHeroGlow()
    {
        vampireHeroIconGlow.SetActive(false);
        heroHealthBarGlow.SetActive(false);
    }

	#endregion

	/// <summary>
	/// Sets the fill amount and percentage text from a 0-1 fraction. The text rounds with
	/// GameMath.RoundFloat to 2 places, scales by 100 and truncates; for example, 0.75 gives 75 and
	/// "75%".
	/// </summary>
	private void UpdateHeroBar(float progress)
	{
		HeroHealthPercentage = progress;
		heroBar.fillAmount = heroHealthPercentage;

		int healthPercentage = (int)(GameMath.RoundFloat(heroHealthPercentage, 2) * 100);
		HeroHealthPercentageText = string.Format(HP_PERCENTAGE_TEMPLATE, healthPercentage.ToString());
	}

	/// <summary>
	/// Guardian counterpart of UpdateHeroBar.
	/// </summary>
	private void UpdateGuardianBar(float progress)
	{
		GuardianHealthPercentage = progress;
		guardianBar.fillAmount = guardianHealthPercentage;

		int healthPercentage = (int)(GameMath.RoundFloat(guardianHealthPercentage, 2) * 100);
		GuardianHealthPercentageText = string.Format(HP_PERCENTAGE_TEMPLATE, healthPercentage.ToString());
	}

	#region Events Listeners

	// -------------> HERO LISTENERS
	private void OnHandleHeroHeal(SkillOwner supporter, Entity victim, float heal, Skill skill)
	{
		// Heal and hit both end in OnHeroLifeChanged, which reads the victim's LifeProgress rather
		// than the amount.
		OnHeroLifeChanged(victim, heal);
	}

	private void OnHandleHeroHit(SkillOwner attacker, Entity victim, DamageInstance[] dmg, float finalDmg,
								 Skill skill, HitAttribute attribute)
	{
		OnHeroLifeChanged(victim, finalDmg);
	}

	private void OnHeroLifeChanged(Entity entity, float lostLife)
	{
		// If the reveal animation is still running, it is stopped and the bar snapped to full
		// width, so the next fill frame cannot overwrite the real life fraction.
		if (heroAanimationRoutine != null)
		{
			StopCoroutine(heroAanimationRoutine);
			heroAanimationRoutine = null;
			heroBarRect.sizeDelta = new Vector2(targetHeroBarWidth, heroBarRect.sizeDelta.y);
		}

		UpdateHeroBar(entity.LifeProgress);
	}
	// -------------> GUARDIAN LISTENERS
	private void OnHandleGuardianHeal(SkillOwner supporter, Entity victim, float heal, Skill skill)
	{
		OnGuardianLifeChanged(victim, heal);
	}

	private void OnHandleGuardianHit(SkillOwner attacker, Entity victim, DamageInstance[] dmg, float finalDmg, Skill skill, HitAttribute attribute)
	{
		OnGuardianLifeChanged(victim, finalDmg);
	}

	private void OnGuardianLifeChanged(Entity entity, float lostLife)
	{
		// Same rule as the hero: cancel the reveal and snap to full width before showing the real
		// value.
		if (guardianAnimationRoutine != null)
		{
			StopCoroutine(guardianAnimationRoutine);
			guardianAnimationRoutine = null;
			guardianBarRect.sizeDelta = new Vector2(targetGuardianBarWidth, guardianBarRect.sizeDelta.y);
		}

		UpdateGuardianBar(entity.LifeProgress);
	}

	private void OnPortalStateChange(PortalState oldState, PortalState newState)
	{
		// Only the BecomingVisible to Visible transition reveals the hero plate; other portal
		// changes are ignored.
		if (oldState == PortalState.BecomingVisible && newState == PortalState.Visible)
		{
			ShowHeroHPBar();
		}
	}

	#endregion

	private void ShowHeroHPBar()
	{
		// Any running hero animation is stopped first, so two coroutines never write the same bar.
		if (heroAanimationRoutine != null)
		{
			StopCoroutine(heroAanimationRoutine);
		}

		heroHPBarVisible = true;
		heroAanimationRoutine = StartCoroutine(AnimateHeroPlate());
	}

	private void ShowGuardianHPBar()
	{
		if (guardianAnimationRoutine != null)
		{
			StopCoroutine(guardianAnimationRoutine);
		}

		// Setting this ends the CheckDistanceToEnd loop on its next pass.
		guardianHPBarVisible = true;
		guardianAnimationRoutine = StartCoroutine(AnimateGuardianPlate());
	}

	private void ShowAllIcons()
	{
		UIAnimator.Play(ICONS_SHOW_ANIM_NAME);
	}

	/// <summary>
	/// Waits until the hero and guardian entities exist, then measures the x distance every frame
	/// until the guardian plate is shown. Example: guardian at x 30 and hero at x 24 give 6; with
	/// targetDisFromGuardian 8 the plate is revealed.
	/// </summary>
	private IEnumerator CheckDistanceToEnd()
	{
		while ((heroEntity == null) || (Player.EnemyPlayer == null) || (Player.EnemyPlayer.DirectControllAttacker == null))
		{
			yield return null;
		}

		while (guardianHPBarVisible == false)
		{
			float bosXPos = Player.EnemyPlayer.DirectControllAttacker.Position.x;
			currentDistanceToGuardian = Mathf.Abs(bosXPos - heroEntity.Position.x);

			if (currentDistanceToGuardian <= targetDisFromGuardian)
			{
				ShowGuardianHPBar();
			}

			yield return null;
		}

		checkDistanceRoutine = null;
	}

	/// <summary>
	/// Two-phase reveal: widens the bar rect from startBarWidth to the target over
	/// barSlideAnimTime, waits animDelay, then drives the fill from 0 to 1 over barFillAnimTime.
	/// Example: with barSlideAnimTime 0.5, the width is half the target at 0.25 s elapsed.
	/// </summary>
	private IEnumerator AnimateHeroPlate()
	{
		float timeElapsed = 0.0f;

		while (timeElapsed <= barSlideAnimTime)
		{
			float factor = timeElapsed / barSlideAnimTime;
			float sizeHero = heroBarRect.sizeDelta.x;

			sizeHero = Mathf.Lerp(startBarWidth, targetHeroBarWidth, factor);
			heroBarRect.sizeDelta = new Vector2(sizeHero, heroBarRect.sizeDelta.y);

			timeElapsed += Time.deltaTime;

			yield return null;
		}

		yield return new WaitForSeconds(animDelay);
		timeElapsed = 0.0f;

		while (timeElapsed <= barFillAnimTime)
		{
			float factor = timeElapsed / barFillAnimTime;
			
			UpdateHeroBar(factor);

			timeElapsed += Time.deltaTime;
			yield return null;
		}

		// The loop can end before factor reaches 1, so the final value is set explicitly.
		UpdateHeroBar(1.0f);

		// Cleared so that life changes know no reveal is running.
		heroAanimationRoutine = null;
	}

	/// <summary>
	/// Guardian copy of AnimateHeroPlate, using the guardian rect, width and bar.
	/// </summary>
	private IEnumerator AnimateGuardianPlate()
	{
		float timeElapsed = 0.0f;

		while (timeElapsed <= barSlideAnimTime)
		{
			float factor = timeElapsed / barSlideAnimTime;
			float sizeGuardian = guardianBarRect.sizeDelta.x;

			sizeGuardian = Mathf.Lerp(startBarWidth, targetGuardianBarWidth, factor);
			guardianBarRect.sizeDelta = new Vector2(sizeGuardian, guardianBarRect.sizeDelta.y);

			timeElapsed += Time.deltaTime;

			yield return null;
		}

		yield return new WaitForSeconds(animDelay);
		timeElapsed = 0.0f;

		while (timeElapsed <= barFillAnimTime)
		{
			float factor = timeElapsed / barFillAnimTime;

			UpdateGuardianBar(factor);

			timeElapsed += Time.deltaTime;
			yield return null;
		}

		UpdateGuardianBar(1.0f);

		guardianAnimationRoutine = null;
	}

	/// <summary>
	/// Maps a package name to a gameplay icon. Names containing DragonEgg are checked first, then
	/// MiniBoss; otherwise the name is wrapped with the prefix and suffix. A name containing both
	/// parts gets the dragon egg icon.
	/// </summary>
	private Texture GetIcon(string packageName)
	{
		if (packageName.Contains(DRAGON_EGG_PART))
		{
			return AssetPool.Load<Texture>(DRAGON_EGG_ICON_NAME, AssetType.GameplayIcons);
		}

        if (packageName.Contains(MINI_BOSS_PART))
        {
            return AssetPool.Load<Texture>(MINI_BOS_ICON_NAME, AssetType.GameplayIcons);
        }

        return AssetPool.Load<Texture>(ICON_NAME_PREFIX + packageName + ICON_NAME_SUFFIX, AssetType.GameplayIcons);
    }

	#region VIEW MODEL PROPERTIES

	/// <summary>
	/// Each view model setter stores the value and passes it to NotifyProperty under a string
	/// matching the property name, so renaming a property means changing that string too.
	/// </summary>
	public float HeroHealthPercentage
	{
		get
		{
			return heroHealthPercentage;
		}
		set
		{
			heroHealthPercentage = value;
			NotifyProperty("HeroHealthPercentage", HeroHealthPercentage);
		}
	}

	public float GuardianHealthPercentage
	{
		get
		{
			return guardianHealthPercentage;
		}
		set
		{
			guardianHealthPercentage = value;
			NotifyProperty("GuardianHealthPercentage", GuardianHealthPercentage);
		}
	}

	public string HeroHealthPercentageText
	{
		get
		{
			return heroHealthPercentageText;
		}
		set
		{
			heroHealthPercentageText = value;
			NotifyProperty("HeroHealthPercentageText", HeroHealthPercentageText);
		}
	}

	public string GuardianHealthPercentageText
	{
		get
		{
			return guardianHealthPercentageText;
		}
		set
		{
			guardianHealthPercentageText = value;
			NotifyProperty("GuardianHealthPercentageText", GuardianHealthPercentageText);
		}
	}

	#endregion
}
