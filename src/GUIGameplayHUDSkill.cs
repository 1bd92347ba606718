/*
 * Drives one skill card in the gameplay HUD: it binds card power, enabled state, cooldown,
 * grayscale, outline, drag position and the name of the animation to play through NotifyProperty,
 * and it reacts to skill cast, cancel, activation and hero death events. A slot is ready when
 * CalculateCooldown gives 0, which comes from mana against the card's mana cost for normal slots
 * and from the skill's own cooldown for slot -10. Casting turns the card to its back, asks the HUD
 * skills panel for a new random card and plays a slot-specific draw animation;
 * DrawCardAnimationEnd then restores the image and records the rest position and scale that later
 * resets return to. Dragging scales the card toward zero as it moves up and reports each step to
 * the HUD skills panel. A second, simpler button class shows one fixed skill chosen by a
 * serialized code name and refreshes its color, cooldown and card count from the local player.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using Foundation.Databinding;
using UIPro;
using Core;
using Core.Enums;
using Core.InitData;
using Core.InGameModels;
using Core.InGameModels.Skills;
using Core.Delegates;

[DefaultValueOnAppResetClass]
public class GUIGameplayHUDSkill : ListBinderElementObject
{

	/// <summary>
	/// Members are in table order, so their integer values (Pop 0, Draw 1, Use 2, Hide 3, FirstDraw
	/// 4) serve as base offsets into animationsNames in GetAnimationName.
	/// </summary>
	private enum AnimationName
	{
		Pop,
		Draw,
		Use,
		Hide,
		FirstDraw
	}

	/// <summary>
	/// Zero-based slot position 0 to 4 for the slot-specific animations; -10 marks a slot whose
	/// readiness follows the skill cooldown instead of mana.
	/// </summary>
	readonly int slotIx = -1;

	[System.NonSerialized]
	[HideInInspector]
	public GameObject thisGameObject;

	[DefaultValueOnAppReset(false)]
	public static bool isDraggingBlocked = false;

	int cardPower;
	bool enabled, isCooldownVisible;
	float cooldownLeft01;
	float grayscaleProgress;
	string skillName;
	string cooldownLeftText;
	string animationToPlayName;
	Vector2 shadowSize;
	GUIGameplayHUDSkillAnimHelper animHelper;
	/// <summary>
	/// Pop is followed by five names per animation kind, one for each slot; GetAnimationName
	/// depends on this exact layout.
	/// </summary>
	string[] animationsNames = new[] { "Pop", "DrawSlot1", "DrawSlot2", "DrawSlot3", "DrawSlot4", "DrawSlot5", "UseSlot1", "UseSlot2", "UseSlot3", "UseSlot4", "UseSlot5",
									   "HideSlot1", "HideSlot2", "HideSlot3", "HideSlot4", "HideSlot5","FirstDrawSlot1", "FirstDrawSlot2", "FirstDrawSlot3", "FirstDrawSlot4", "FirstDrawSlot5" };
	bool isDraging;
	bool doRefresh;
	Rarity rarity;
	bool isGrayscaleOn;
	GameCard gameCard;
	bool isDrawAnimationInProgress;
	bool forceDisable, prevEnabledState;
	bool isHeroDead;
	GUICardBase cardBase;
	RectTransform rectTransform;
	Vector3 defaultPosition, dragPosition;
	Vector3 startingPosition, startingScale;
	Vector3 contentScale = new Vector3(1, 1, 1);
	Vector2 dragOffset;
	bool isOutlineVisible;
	bool isCardPulledOut;

	/// <summary>
	/// Subscribes to cast, cancel, activation and hero state events, then starts in the empty,
	/// disabled, zero-cooldown state; the finalizer and Dispose remove these handlers.
	/// </summary>
	public GUIGameplayHUDSkill(int newSlotIx)
	{
		slotIx = newSlotIx;
		DestroyableSingleton<SkillInputController>.instance.onSkillCast += OnSkillCast;
		Player.LocalPlayer.onSkillCancel += OnSkillCancel;
		Player.LocalPlayer.onSkillActivated += OnSkillActivated;
		
		skill = null;
		gameCard = null;
		CardPower = 0;
		Enabled = false;
		CooldownLeft01 = 0;
		doRefresh = false;
		SkillName = "empty";
		Player.LocalPlayer.Hero.onStateChanged += OnHeroStateChanged;
	}

	~GUIGameplayHUDSkill()
	{
		if (Player.LocalPlayer != null && Player.LocalPlayer.Hero != null)
		{
			Player.LocalPlayer.Hero.onStateChanged -= OnHeroStateChanged;
		}
		
		if (Player.LocalPlayer != null)
		{
			Player.LocalPlayer.onSkillCancel -= OnSkillCancel;
			Player.LocalPlayer.onSkillActivated -= OnSkillActivated;
		}
		

		if (DestroyableSingleton<SkillInputController>.instance != null)
		{
			DestroyableSingleton<SkillInputController>.instance.onSkillCast -= OnSkillCast;
		}
		
		thisGameObject = null;
		cardBase = null;
	}

	/// <summary>
	/// Only slot -10 rechecks readiness on activation, because its cooldown comes from the skill
	/// rather than from mana.
	/// </summary>
	private void OnSkillActivated(Skill obj)
	{
		if (slotIx == -10)
		{
			CheckForReadyState();
		}
	}

	public Skill skill { get; set; }

	public int CardPower
	{
		get { return cardPower; }
		set
		{
			cardPower = value;
			NotifyProperty("CardPower", CardPower);
		}
	}



	public bool Enabled
	{
		get { return enabled; }
		set
		{
			// Notifies only on a real change, so bindings see no event when the value is set to
			// what it already holds.
			if (value != Enabled)
			{
				enabled = value;
				NotifyProperty("Enabled", Enabled);
			}

		}
	}

	public bool IsCooldownVisible
	{
		get { return isCooldownVisible; }
		set
		{
			isCooldownVisible = value;
			NotifyProperty("IsCooldownVisible", IsCooldownVisible);
		}
	}

	public float CooldownLeft01
	{
		get { return cooldownLeft01; }
		set
		{
			// Clamps to the 0..1 range and keeps IsCooldownVisible matched to whether the value is
			// above zero; for example -0.2 stores 0 and hides the cooldown, 1.5 stores 1 and shows
			// it.
			cooldownLeft01 = value < 0 ? 0 : value > 1 ? 1 : value;
			if (isCooldownVisible != value > 0)
			{
				IsCooldownVisible = !isCooldownVisible;
			}
			NotifyProperty("CooldownLeft01", CooldownLeft01);
		}
	}

	public string CooldownLeftText
	{
		get { return cooldownLeftText; }
		set
		{
			cooldownLeftText = value;
			NotifyProperty("CooldownLeftText", CooldownLeftText);

		}
	}

	public float GrayscaleProgress
	{
		get { return grayscaleProgress; }
		set
		{
			grayscaleProgress = value;
			NotifyProperty("grayscaleProgress", GrayscaleProgress);

		}
	}

	public string SkillName
	{
		get { return skillName; }
		set
		{
			skillName = value;
			NotifyProperty("SkillName", SkillName);

		}
	}

	public string AnimationToPlayName
	{
		get { return animationToPlayName; }
		set
		{
			animationToPlayName = value;
			NotifyProperty("AnimationToPlayName", AnimationToPlayName);
		}
	}


	public Vector2 ShadowSize
	{
		get { return shadowSize; }
		set
		{
			shadowSize = value;
			NotifyProperty("ShadowSize", ShadowSize);

		}
	}

	public GUIGameplayHUDSkillAnimHelper AnimHelper
	{
		get { return animHelper; }
		set
		{
			animHelper = value;
			if (cardBase == null)
			{
				// The card view is looked up only once, from the helper's children, and kept for
				// later calls.
				cardBase = animHelper.GetComponentInChildren<GUICardBase>();
			}
		}
	}

	public Vector3 DragPosition
	{
		get { return dragPosition; }
		set
		{
			dragPosition = value;
			NotifyProperty("DragPosition", DragPosition);
		}
	}

	public bool IsDrawAnimationInProgress
	{
		get { return isDrawAnimationInProgress; }
	}

	public int SlotIx
	{
		get { return slotIx; }
	}

	public RectTransform RectTransform
	{
		get
		{
			if (rectTransform == null)
			{
				// Looked up lazily on first use and cached afterwards.
				rectTransform = gameObject.GetComponent<RectTransform>();
			}
			return rectTransform;
		}
	}

	public Vector3 ContentScale
	{
		get { return contentScale; }
		set
		{
			contentScale = value;
			NotifyProperty("ContentScale", ContentScale);
		}
	}

	public bool IsOutlineVisible
	{
		get { return isOutlineVisible; }
		set
		{
			isOutlineVisible = value;
			NotifyProperty("IsOutlineVisible", IsOutlineVisible);
		}
	}

	public override void Dispose()
	{
		if (Player.LocalPlayer != null && Player.LocalPlayer.Hero != null)
		{
			Player.LocalPlayer.Hero.onStateChanged -= OnHeroStateChanged;
		}
		
		if (Player.LocalPlayer != null)
		{
			Player.LocalPlayer.onSkillCancel -= OnSkillCancel;
		}

		if (DestroyableSingleton<SkillInputController>.instance != null)
		{
			DestroyableSingleton<SkillInputController>.instance.onSkillCast -= OnSkillCast;
		}
		
		thisGameObject = null;
		cardBase = null;

		base.Dispose();
	}
	/// <summary>
	/// Shows the empty card and sets grayscale from the current Enabled value, so an element
	/// created disabled starts grayed out.
	/// </summary>
	public override void Init()
	{
		cardBase = gameObject.GetComponentInChildren<GUICardBase>();
		cardBase.UpdateWithGameCard(LinkedCard.EmptyGameCard.GetGameCard(), false, true);
		ToggleGrayscale(!Enabled);
	}

	public void UpdateSkillCard(Skill skillData, bool doUpdateCardImage = true)
	{
		skill = skillData;
		if (skill != null)
		{
			// The card is found through the code name derived from the skill; when none is found,
			// the rarity is left unchanged and the card is drawn from the skill package name as an
			// image only, with border and name hidden.
			gameCard = PersistentSingleton<InitDataManager>.instance.FindGameCard(Card.SkillToCardCodeName(skill.SkillCodeName), false);
			SkillName = skill.PackageName;
			if (gameCard != null)
			{
				rarity = gameCard.rarity;
			}
			CardPower = 99;

			if (gameCard != null)
			{
				cardBase.UpdateWithGameCard(gameCard, false, false);
			}
			else
			{
				cardBase.SetImageMaterial(SkillName);
				cardBase.SetBorderVisiblity(false);
				cardBase.SetNameVisibility(false);
				cardBase.SetCardImageVisiblity(true);
			}

			cardBase.SetExpProgressVisibility(false);
			CheckForReadyState();
		}
		else
		{
			Debug.LogWarning("GUIGameplayHUDSkill.UpdateSkillCard: SkillData is null");
		}
	}

	public void ChangeCardImageToRevers()
	{
		cardBase.SetCardImageVisiblity(true);
		cardBase.SetImageMaterial("rewers");
		cardBase.SetBorderVisiblity(false);
		cardBase.SetManaVisiblity(false);
	}

	public void UseCardAnimationEnd()
	{
		// Shakes the deck and immediately starts the draw of the replacement card for this slot.
		Singleton<GUIGameplay>.instance.HUD.HUDSkills.ShakeDeck();
		DrawCard();
	}

	public void DrawCard()
	{
		// With animations on, the draw goes through the coroutine, which also switches to the card
		// back and plays the draw animation; otherwise only a new random card is requested for the
		// slot.
		if (Singleton<GUIGameplay>.instance.HUD.AreAnimationsEnabled)
		{
			StartCoroutine(DrawCardInDelay());
		}
		else
		{
			Singleton<GUIGameplay>.instance.HUD.HUDSkills.GetRandomCardForSlot(slotIx);
		}
	}

	public void FirstDrawCard()
	{
		StartCoroutine(DrawCardInDelay(true));
	}

	public void HideCard()
	{
		AnimationToPlayName = GetAnimationName(AnimationName.Hide);
	}

	public void SkillButtonOnClick()
	{
		// OnDragStart stores a non-zero starting position, so a click that ends a drag only clears
		// that marker and does not count as a button click.
		if (startingPosition == Vector3.zero)
		{
			Singleton<GUIGameplay>.instance.HUD.HUDSkills.OnSkillButtonClick(this);
		}
		else
		{
			startingPosition = Vector3.zero;
		}
	}

	public void Refresh()
	{
		// Skips the check while nothing is pending or while the card is force-disabled after hero
		// death or before a cast is handled.
		if (!doRefresh || forceDisable)
		{
			return;
		}

		CheckForReadyState();
	}

	public void CheckForReadyState()
	{
		// While the draw animation runs the cooldown overlay is hidden and Enabled is left as it
		// is; DrawCardAnimationEnd sets doRefresh so the next Refresh evaluates the new card.
		if (isDrawAnimationInProgress)
		{
			CooldownLeft01 = 0;
			return;
		}

		CooldownLeft01 = CalculateCooldown();
		if (CooldownLeft01 > 0f)
		{
			Enabled = false;
			ToggleGrayscale(!Enabled);
			// Keeps Refresh polling each time until the cooldown reaches zero.
			doRefresh = true;
		}
		else
		{
			if (!Enabled)
			{
				// The pop animation plays only on the transition from disabled to enabled, not on
				// every check while the card is already ready.
				AnimationToPlayName = GetAnimationName(AnimationName.Pop);
			}

			Enabled = true;
			ToggleGrayscale(!Enabled);
			doRefresh = false;

		}
	}

	public void UpdateCardImageWithCachedValue()
	{
		cardBase.SetCardImageVisiblity(true);
		cardBase.SetImageMaterial(SkillName);
		ToggleGrayscale(CalculateCooldown() > 0);
		cardBase.SetBorderVisiblity(true);
		cardBase.SetManaVisiblity(true);
	}

	public void DrawCardAnimationEnd()
	{
		UpdateCardImageWithCachedValue();
		isDrawAnimationInProgress = false;
		doRefresh = true;
		// These become the rest position and scale that ResetCardRectToStartingValues returns the
		// card to after a drag or cast.
		defaultPosition = RectTransform.anchoredPosition;
		startingScale = RectTransform.localScale;
	}

	public void ForceDisable()
	{
		// Remembers the state before disabling so ForceEnable can restore it.
		prevEnabledState = Enabled;
		Enabled = false;
		forceDisable = true;
	}

	public void StartCapturing()
	{
		PullOut();
	}

	public void StopCapturing()
	{
		PullIn();
		// Cancels any skill targeting still in progress when the card is put back.
		if (SkillInputController.IsCapturing)
		{
			Player.LocalPlayer.CancelSkill(null);
		}
	}

	void PullIn()
	{
		IsOutlineVisible = false;
		AnimationToPlayName = "PullIn";
		isCardPulledOut = false;
	}

	void PullOut()
	{
		IsOutlineVisible = true;
		AnimationToPlayName = "PullOut";
		isCardPulledOut = true;
	}

	private void OnHeroStateChanged(Entity target, EntityState before, EntityState after)
	{
		if (after == EntityState.Dead)
		{
			isHeroDead = true;
			ForceDisable();
		}
	}

	/// <summary>
	/// Runs for every cast, but only the slot holding the cast skill reacts; ForceEnable at the end
	/// runs for all slots.
	/// </summary>
	public void OnSkillCast(Skill s, Vector3 position)
	{
		if (skill == s)
		{
			Enabled = false;
			ResetCardRectToStartingValues();
			if (AnimHelper)
			{
				if (Singleton<GUIGameplay>.instance.HUD.AreAnimationsEnabled)
				{
					// StartCoroutine runs DrawCardInDelay synchronously up to its first yield, and
					// it has no yield besides yield break, so the new card is requested and the
					// draw animation is set before HandleSkillUse is called.
					isDrawAnimationInProgress = true;
					AnimHelper.SetCardAsFirstSibling();
					Singleton<GUIGameplay>.instance.HUD.HUDSkills.CardsHierarchy = BindingBase.HierarchySort.First;
					ChangeCardImageToRevers();
					UseCardAnimationEnd();
				}
				Singleton<GUIGameplay>.instance.HUD.HUDSkills.HandleSkillUse(skill);

				// Without animations the replacement card is requested after HandleSkillUse
				// instead.
				if (!Singleton<GUIGameplay>.instance.HUD.AreAnimationsEnabled)
				{
					DrawCard();
				}
			}
		}

		ForceEnable();
	}


	public void OnDragStart(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (isDraggingBlocked)
		{
			return;
		}
		// A card still on cooldown (above 0.01) cannot be dragged.
		if (System.Math.Abs(CooldownLeft01) > 0.01)
		{
			return;
		}
		isDraging = true;
		IsOutlineVisible = true;
		startingPosition = RectTransform.anchoredPosition;
		startingScale = RectTransform.localScale;
		// Keeps the offset between the card and the pointer so the card doesn't jump to the
		// pointer when the drag begins.
		dragOffset = RectTransform.anchoredPosition - InteractableElement.ProperPosition(eventData.position);
		AnimHelper.SetCardAsLastSibling();
		Singleton<GUIGameplay>.instance.HUD.HUDSkills.OnSkillButtonDragStart(this);
	}

	public void OnDragEnd()
	{
		ResetCardRectToStartingValues();

		// The card rect is reset even if no drag was started, for example when the drag was
		// blocked.
		if (!isDraging)
		{
			return;
		}
		isDraging = false;
		Singleton<GUIGameplay>.instance.HUD.HUDSkills.OnSkillButtonDragEnd(this);
	}

	public void OnDragMove(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (!isDraging)
		{
			return;
		}
		RectTransform.anchoredPosition = InteractableElement.ProperPosition(eventData.position) + dragOffset;

		// t is how far the card's y has moved through the scaling band, clamped to 0..1; with a
		// band from 100 to 300 and y at 200, t is 0.5 and the scale is halfway between the
		// starting scale and zero.
		float scaleHeight = Singleton<GUIGameplay>.instance.HUD.HUDSkills.endingScalingY - Singleton<GUIGameplay>.instance.HUD.HUDSkills.startingScalingY;
		float t = (Mathf.Clamp(RectTransform.anchoredPosition.y, Singleton<GUIGameplay>.instance.HUD.HUDSkills.startingScalingY, Singleton<GUIGameplay>.instance.HUD.HUDSkills.endingScalingY) - Singleton<GUIGameplay>.instance.HUD.HUDSkills.startingScalingY) / scaleHeight;
		bool isMax = System.Math.Abs(t - 1) < 0.01;
		if (isMax)
		{
			// Once the top of the band is reached the offset is dropped, so from then on the card
			// follows the pointer directly.
			dragOffset = Vector2.zero;
		}
		RectTransform.localScale = Vector3.Lerp(startingScale, new Vector3(0, 0, 0), t);
		Singleton<GUIGameplay>.instance.HUD.HUDSkills.OnSkillButtonDragMove(this, isMax);
	}

	void OnSkillCancel(Skill s)
	{
		// A cancel during an active drag leaves the card where the pointer holds it; OnDragEnd
		// resets it later.
		if (skill == s && !isDraging)
		{
			ResetCardRectToStartingValues();
		}
	}

	IEnumerator DrawCardInDelay(bool isFirstDraw = false)
	{
		// A locked slot only plays the hide animation and gets no new card.
		if (Singleton<GUIGameplay>.instance.HUD.HUDSkills.drawLocks[slotIx])
		{
			AnimationToPlayName = GetAnimationName(AnimationName.Hide);
			yield break;
		}
		// The first draw does not request a random card; only later draws do.
		if (!isFirstDraw)
		{
			Singleton<GUIGameplay>.instance.HUD.HUDSkills.GetRandomCardForSlot(slotIx);
		}
		cardBase.SetBorderVisiblity(false);
		cardBase.SetCardImageVisiblity(true);
		cardBase.SetImageMaterial("rewers");
		cardBase.SetManaVisiblity(false);
		ToggleGrayscale(false);

		if (!isFirstDraw)
		{
			AnimHelper.SetCardAsLastSibling();
			Singleton<GUIGameplay>.instance.HUD.HUDSkills.CardsHierarchy = BindingBase.HierarchySort.Last;
			AnimationToPlayName = GetAnimationName(AnimationName.Draw);
		}
		else
		{
			AnimationToPlayName = GetAnimationName(AnimationName.FirstDraw);
		}
		// Cleared by DrawCardAnimationEnd; until then CheckForReadyState keeps the cooldown
		// overlay at 0.
		isDrawAnimationInProgress = true;
	}

	private void ToggleGrayscale(bool isOn)
	{
		// Acts only on a change, so repeated calls with the same value do not restart the card's
		// grayscale transition.
		if (isOn != isGrayscaleOn)
		{
			isGrayscaleOn = isOn;
			GrayscaleProgress = isGrayscaleOn ? 1f : 0f;
			cardBase.ToggleGrayscale(isGrayscaleOn, true, true);
		}
	}

	private float CalculateCooldown()
	{
		if (slotIx == -10)
		{
			return skill.CooldownLeftProgress;
		}
		if (Player.LocalPlayer)
		{
			// Once mana reaches or passes the mana cost the result is 0 or below, which the
			// CooldownLeft01 setter clamps to 0, meaning ready.
			return 1.0f - (Player.LocalPlayer.Mana / cardBase.ManaCost); // 0 - card is ready and colored, above 0 - card is disabled and grayed out
		}
		// With no local player the card counts as fully on cooldown.
		return 1;
	}

	/// <summary>
	/// The slot index must be in 0..4 for every name except Pop; for slot 0, Draw gives index 1
	/// "DrawSlot1", Use gives 2+4+0=6 "UseSlot1", Hide gives 3+8=11 "HideSlot1" and FirstDraw gives
	/// 4+12=16 "FirstDrawSlot1".
	/// </summary>
	private string GetAnimationName(AnimationName name)
	{
		switch (name)
		{
			case AnimationName.Pop:
				return animationsNames[(int)name];


			case AnimationName.Draw:
				return animationsNames[((int)name) + slotIx];

			case AnimationName.Use:
				return animationsNames[((int)name) + 4 + slotIx];

			case AnimationName.Hide:
				return animationsNames[((int)name) + 4 + 4 + slotIx];

			case AnimationName.FirstDraw:
				return animationsNames[((int)name) + 4 + 4 + 4 + slotIx];
			default:
				Debug.LogError(string.Format("Skill: '{0}' is using unknown animation name", SkillName));
				return string.Empty;
		}
	}

	private void ForceEnable()
	{
		// After hero death the card stays disabled.
		if (isHeroDead)
		{
			return;
		}
		// A card that was enabled before is enabled again at once; otherwise Refresh is asked to
		// recompute readiness, and clearing forceDisable lets it do so.
		if (prevEnabledState)
		{
			Enabled = true;
		}
		else
		{
			doRefresh = true;
		}
		forceDisable = false;
	}

	private void ResetCardRectToStartingValues()
	{
		RectTransform.anchoredPosition = defaultPosition;
		RectTransform.localScale = startingScale;
		IsOutlineVisible = false;

		// Only a pulled-out card gets the pull-in animation, so a reset does not replay it for a
		// card already at rest.
		if (isCardPulledOut)
		{
			PullIn();
		}
	}
}

/// <summary>
/// A simpler skill button bound to one fixed skill, taking its icon, mana cost, cooldown and usable
/// state directly from the skill and the local player.
/// </summary>
public class GUIGameplayHUDSkillSimplified : ObservableBehaviour
{

	public Skill skill { get; set; }

	public Sprite IconActive { get; set; }

	public Vector3 IconActivePosition { get; set; }

	public Vector2 IconActiveSize { get; set; }

	int manaCost;
	public int ManaCost
	{
		get { return manaCost; }
		set
		{
			manaCost = value;
			NotifyProperty("ManaCost", ManaCost);
		}
	}
	int cardsAvailable;
	public int CardsAvailable
	{
		get { return cardsAvailable; }
		set
		{
			cardsAvailable = value;
			NotifyProperty("CardsAvailable", CardsAvailable);
		}
	}
	int cooldownLeft;
	public int CooldownLeft
	{
		get { return cooldownLeft; }
		set
		{
			if (value != CooldownLeft)
			{
				cooldownLeft = value;
				NotifyProperty("CooldownLeft", CooldownLeft);
			}
		}
	}
	bool enabled;
	public bool Enabled
	{
		get { return enabled; }
		set
		{
			if (value != Enabled)
			{
				enabled = value;
				NotifyProperty("Enabled", Enabled);
			}
		}
	}
	bool showCooldown;
	public bool ShowCooldown
	{
		get { return showCooldown; }
		set
		{
			if (value != ShowCooldown)
			{
				showCooldown = value;
				NotifyProperty("ShowCooldown", ShowCooldown);
			}
		}
	}

	Color glowColor;
	public Color GlowColor
	{
		get { return glowColor; }
		set
		{
			glowColor = value;
			NotifyProperty("GlowColor", GlowColor);
		}
	}

	Color iconColor;
	public Color IconColor
	{
		get { return iconColor; }
		set
		{
			if (iconColor != value)
			{
				iconColor = value;
				NotifyProperty("IconColor", IconColor);
			}
		}
	}

	[SerializeField]
	string skillCodeNameS;

	/// <summary>
	/// Index 0 is the full-color tint for a usable skill and index 1 the gray tint for an unusable
	/// one.
	/// </summary>
	Color[] iconColors = new[] { new Color(1.000f, 1.000f, 1.000f, 1.000f), new Color(0.447f, 0.447f, 0.447f, 1.000f) };

	/// <summary>
	/// Picks the skill whose code name matches the serialized field; if none matches it returns
	/// before subscribing or setting doRefresh, so Refresh does nothing for this button.
	/// </summary>
	public void Init()
	{
		var skills = Player.LocalPlayer.CalcSkillsToUse(true, false);
		skill = skills.FirstOrDefault(s => s.SkillCodeName == skillCodeNameS);

		if (skill == null)
		{
			Debug.LogWarning(string.Format("'{0}' skill is null", name));
			return;
		}
		// Only Summon and Casted skills get an icon here; any other category leaves IconActive
		// unset.
		if (skill.Category == SkillCategory.Summon)
		{
			IconActive = AssetPool.Load<Sprite>(skill.PackageName, AssetType.SpawnSkillIcon);
		}
		else if (skill.Category == SkillCategory.Casted)
		{
			IconActive = AssetPool.Load<Sprite>(skill.PackageName, AssetType.SpellSkillIcon);
		}

		ManaCost = (int)skill.UsageCost;
		CardsAvailable = 1;
		
		Enabled = Player.LocalPlayer.CanUseSkill(skill);
		IconColor = iconColors[0];

		Player.LocalPlayer.onSkillActivated += OnSkillActivated;
		doRefresh = true;

		var cont = AssetPool.Load<GameObject>("SkillIconContainer" + skill.PackageName, AssetType.SkillIconContainerPrefab);
		if (cont == null)
		{
			Debug.LogWarning("Skill icon container for: '" + skill.PackageName + "' not found. Position and size probably are not correct.");
			return;
		}
		// The search includes inactive children and lists the container root first, so index 1 is
		// the first RectTransform under the root, whose position and size are copied to the icon.
		var cr = cont.GetComponentsInChildren<RectTransform>(true);
		IconActivePosition = cr[1].localPosition;
		IconActiveSize = cr[1].sizeDelta;
	}

	public void SkillButtonOnClick()
	{
		// Clicks only try to use the skill in Game play mode.
		if (DestroyableSingleton<GameplayManager>.instance.PlayMode == PlayMode.Game)
		{
			Player.LocalPlayer.TryUseSkill(skill, true);
		}
	}
	
	bool doRefresh;
	
	public void Refresh()
	{
		if (!doRefresh)
		{
			return;
		}

		Enabled = Player.LocalPlayer.CanUseSkill(skill);
		// The cooldown is rounded up to whole units, for example 2.1 shows as 3.
		CooldownLeft = Mathf.CeilToInt(skill.CooldownLeft);
		// The cooldown number is shown only for Summon skills that still have time left.
		ShowCooldown = skill.Category == SkillCategory.Summon && CooldownLeft > 0;
		// Refresh keeps polling while the skill can't be used, so the button comes back once it can.
		if (Enabled)
		{
			IconColor = iconColors[0];
		}
		else
		{
			IconColor = iconColors[1];
		}
	}

	void Start()
	{
		Init();
	}
	
	/// <summary>
	/// Each activation of this skill lowers the available card count by one, starting from the 1
	/// set in Init.
	/// </summary>
	void OnSkillActivated(Skill s)
	{
		if (skill == s)
		{
			CardsAvailable--;
		}
	}
}
