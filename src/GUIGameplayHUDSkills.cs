using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Utilities.Tutorial2;
using Core;
using Core.Enums;
using Core.InGameModels;
using Core.InGameModels.Skills;
using Foundation.Databinding;
using UnityEngine;

/// <summary>
/// The player's hand in battle: a card per hand slot, drawn at random from the player's deck (the
/// skills of the hero's cards; the first tutorial battle draws the configured cards in order), and
/// the hero's own skill card. Cards are played by tapping them (then aiming) or by dragging them
/// onto the battlefield; a played card is replaced by a new draw. Slots can be locked against
/// drawing, and the first draw can be held back (tutorial).
/// </summary>
public class GUIGameplayHUDSkills : ObservableBehaviour
{
	/// <summary>
	/// Hero skill slot index of GUIGameplayHUDSkill.
	/// </summary>
	private const int HeroSkillSlot = -10;

	/// <summary>
	/// While true, a cancelled aim is not reset (tutorial holds the player on one card).
	/// </summary>
	[DefaultValueOnAppReset(false)]
	public static bool isUsingSkillsBlocked = false;

	/// <summary>
	/// The animated object of each hand slot, in slot order.
	/// </summary>
	public GUIGameplayHUDSkillAnimHelper[] cardSlots = new GUIGameplayHUDSkillAnimHelper[0];

	public GUIGameplayHUDSkillAnimHelper heroSkillSlot;

	/// <summary>
	/// Height (canvas units) where a dragged card starts shrinking, and where it has vanished into
	/// the battlefield.
	/// </summary>
	public float startingScalingY = 300f;
	public float endingScalingY = 600f;

	/// <summary>
	/// A locked slot gets no new card.
	/// </summary>
	[System.NonSerialized]
	public bool[] drawLocks = new bool[0];

	/// <summary>
	/// The cards of the hand, by slot.
	/// </summary>
	[System.NonSerialized]
	public List<GUIGameplayHUDSkill> handSkillCards = new List<GUIGameplayHUDSkill>();

	private GUIGameplayHUDSkill heroHUDSkill;
	private Skill lastPlayedSkill;
	private int tutorialDrawIndex;
	private bool isFirstCardsDrawn;
	private bool canPerformFirstDraw = true;
	private bool canUseHeroSkill = true;
	private bool lastDragReachedBattlefield;
	private BindingBase.HierarchySort cardsHierarchy;
	private string deckAnimationName;

	public GUIGameplayHUDSkill HeroHUDSkill
	{
		get { return heroHUDSkill; }
	}

	public bool IsFirstCardsDrawn
	{
		get { return isFirstCardsDrawn; }
		private set
		{
			isFirstCardsDrawn = value;
			NotifyProperty("IsFirstCardsDrawn", IsFirstCardsDrawn);
		}
	}

	/// <summary>
	/// The first hand is drawn as soon as the battle runs and this allows it.
	/// </summary>
	public bool CanPerformFirstDraw
	{
		get { return canPerformFirstDraw; }
		set { canPerformFirstDraw = value; }
	}

	public bool CanUseHeroSkill
	{
		get { return canUseHeroSkill; }
		set
		{
			canUseHeroSkill = value;
			NotifyProperty("CanUseHeroSkill", CanUseHeroSkill);
		}
	}

	/// <summary>
	/// Whether the card being animated goes in front of the others or behind them.
	/// </summary>
	public BindingBase.HierarchySort CardsHierarchy
	{
		get { return cardsHierarchy; }
		set
		{
			cardsHierarchy = value;
			NotifyProperty("CardsHierarchy", CardsHierarchy);
		}
	}

	public string DeckAnimationName
	{
		get { return deckAnimationName; }
		private set
		{
			deckAnimationName = value;
			NotifyProperty("DeckAnimationName", DeckAnimationName);
		}
	}

	private void Start()
	{
		StartCoroutine(CreateCards());
	}

	protected override void OnDestroy()
	{
		foreach (var card in handSkillCards)
		{
			card.Dispose();
		}
		handSkillCards.Clear();
		if (heroHUDSkill != null)
		{
			heroHUDSkill.Dispose();
			heroHUDSkill = null;
		}
		base.OnDestroy();
	}

	private void Update()
	{
		if (handSkillCards.Count == 0)
		{
			return;
		}

		if (!IsFirstCardsDrawn && canPerformFirstDraw && DestroyableSingleton<GameplayManager>.instance != null
			&& DestroyableSingleton<GameplayManager>.instance.IsGameStarted)
		{
			FirstDraw();
		}

		foreach (var card in handSkillCards)
		{
			card.Refresh();
		}
		if (heroHUDSkill != null)
		{
			heroHUDSkill.CheckForReadyState();
		}
	}

	/// <summary>
	/// Gives the slot a new card from the deck: the next tutorial card in the first tutorial
	/// battle, otherwise a random card that is not in the hand already (the card played last comes
	/// back only when nothing else is left).
	/// </summary>
	public void GetRandomCardForSlot(int slotIx)
	{
		if (slotIx < 0 || slotIx >= handSkillCards.Count || Player.LocalPlayer == null)
		{
			return;
		}

		List<Skill> deck = Player.LocalPlayer.CalcSkillsToUse(true, false);
		if (deck.Count == 0)
		{
			return;
		}

		Skill drawn = DrawTutorialCard(deck);
		if (drawn == null)
		{
			var candidates = new List<Skill>();
			var others = new List<Skill>();
			foreach (var skill in deck)
			{
				if (IsInHand(skill, slotIx))
				{
					continue;
				}
				if (skill == lastPlayedSkill || skill == handSkillCards[slotIx].skill)
				{
					others.Add(skill);
				}
				else
				{
					candidates.Add(skill);
				}
			}
			if (candidates.Count == 0)
			{
				candidates = others;
			}
			if (candidates.Count == 0)
			{
				return;
			}
			drawn = candidates[Random.Range(0, candidates.Count)];
		}

		handSkillCards[slotIx].UpdateSkillCard(drawn);
	}

	/// <summary>
	/// Draws a card on the slot: as the first card of the hand (the slot gets its card, then
	/// shows it) or as a replacement (the slot draws by itself).
	/// </summary>
	public void DrawCardOnSlot(int slotIx, bool isFirstDraw)
	{
		if (slotIx < 0 || slotIx >= handSkillCards.Count)
		{
			return;
		}

		if (isFirstDraw)
		{
			GetRandomCardForSlot(slotIx);
			handSkillCards[slotIx].FirstDrawCard();
		}
		else
		{
			handSkillCards[slotIx].DrawCard();
		}
	}

	public void SetDrawLock(int slotIx, bool isLocked)
	{
		if (slotIx >= 0 && slotIx < drawLocks.Length)
		{
			drawLocks[slotIx] = isLocked;
		}
	}

	/// <summary>
	/// A played card leaves the hand; the slot's next draw replaces it with another card.
	/// </summary>
	public void HandleSkillUse(Skill skill)
	{
		lastPlayedSkill = skill;
	}

	/// <summary>
	/// The deck shakes as a card is drawn from it.
	/// </summary>
	public void ShakeDeck()
	{
		DeckAnimationName = "Shake";
	}

	/// <summary>
	/// Tap on a card: aims it (or casts it, when it needs no target); a second tap on the card
	/// being aimed puts it back.
	/// </summary>
	public void OnSkillButtonClick(GUIGameplayHUDSkill card)
	{
		if (!CanPlay(card))
		{
			return;
		}

		SkillInputController input = DestroyableSingleton<SkillInputController>.instance;
		if (SkillInputController.IsCapturing && input.TargetSkill == card.skill)
		{
			card.StopCapturing();
			return;
		}
		if (SkillInputController.IsCapturing)
		{
			Player.LocalPlayer.CancelSkill();
		}

		if (Player.LocalPlayer.TryUseSkill(card.skill) && SkillInputController.IsCapturing && input.TargetSkill == card.skill)
		{
			card.StartCapturing();
		}
	}

	/// <summary>
	/// A card dragged out of the hand starts aiming at once; the marker follows the pointer.
	/// </summary>
	public void OnSkillButtonDragStart(GUIGameplayHUDSkill card)
	{
		lastDragReachedBattlefield = false;
		if (!CanPlay(card))
		{
			return;
		}

		if (SkillInputController.IsCapturing)
		{
			Player.LocalPlayer.CancelSkill();
		}
		Player.LocalPlayer.TryUseSkill(card.skill);
	}

	/// <summary>
	/// isMax: the card has been dragged up into the battlefield.
	/// </summary>
	public void OnSkillButtonDragMove(GUIGameplayHUDSkill card, bool isMax)
	{
		lastDragReachedBattlefield = isMax;
	}

	/// <summary>
	/// A card let go inside the hand is put back; let go on the battlefield, the aiming casts it
	/// where the pointer was released.
	/// </summary>
	public void OnSkillButtonDragEnd(GUIGameplayHUDSkill card)
	{
		if (!lastDragReachedBattlefield && SkillInputController.IsCapturing
			&& DestroyableSingleton<SkillInputController>.instance.TargetSkill == card.skill)
		{
			Player.LocalPlayer.CancelSkill(card.skill);
		}
		lastDragReachedBattlefield = false;
	}

	private bool CanPlay(GUIGameplayHUDSkill card)
	{
		if (card == null || card.skill == null || !card.Enabled || Player.LocalPlayer == null)
		{
			return false;
		}
		if (card == heroHUDSkill && !canUseHeroSkill)
		{
			return false;
		}
		if (DestroyableSingleton<GameplayManager>.instance == null || DestroyableSingleton<GameplayManager>.instance.PlayMode != PlayMode.Game)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// The first hand: every slot that is not locked gets a card.
	/// </summary>
	private void FirstDraw()
	{
		for (int i = 0; i < handSkillCards.Count; i++)
		{
			if (!drawLocks[i])
			{
				GetRandomCardForSlot(i);
			}
			handSkillCards[i].FirstDrawCard();
		}
		IsFirstCardsDrawn = true;
	}

	/// <summary>
	/// In the first tutorial battle the cards come in the configured order; null once the list is
	/// used up or outside that battle.
	/// </summary>
	private Skill DrawTutorialCard(List<Skill> deck)
	{
		if (PersistentSingleton<TutorialManager>.instance == null || !PersistentSingleton<TutorialManager>.instance.IsInFirstTutorialBattle)
		{
			return null;
		}

		List<string> draws = PersistentSingleton<Core.InitData.InitDataManager>.instance.GameSettings.tutorialFirstMissionDraws;
		while (draws != null && tutorialDrawIndex < draws.Count)
		{
			string name = draws[tutorialDrawIndex++];
			foreach (var skill in deck)
			{
				if (skill.PackageName == name || skill.SkillCodeName == name)
				{
					return skill;
				}
			}
		}
		return null;
	}

	private bool IsInHand(Skill skill, int exceptSlot)
	{
		for (int i = 0; i < handSkillCards.Count; i++)
		{
			if (i != exceptSlot && handSkillCards[i].skill == skill)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The cards need the local player, its hero and the skill input to exist.
	/// </summary>
	private IEnumerator CreateCards()
	{
		while (Player.LocalPlayer == null || Player.LocalPlayer.Hero == null || DestroyableSingleton<SkillInputController>.instance == null)
		{
			yield return null;
		}

		drawLocks = new bool[cardSlots.Length];
		for (int i = 0; i < cardSlots.Length; i++)
		{
			var card = new GUIGameplayHUDSkill(i);
			Attach(card, cardSlots[i]);
			handSkillCards.Add(card);
		}

		if (heroSkillSlot != null)
		{
			heroHUDSkill = new GUIGameplayHUDSkill(HeroSkillSlot);
			Attach(heroHUDSkill, heroSkillSlot);
			List<Skill> heroSkills = Player.LocalPlayer.CalcSkillsToUse(false, true);
			if (heroSkills.Count > 0)
			{
				heroHUDSkill.UpdateSkillCard(heroSkills[0]);
			}
		}
	}

	/// <summary>
	/// Binds the card to its slot's object: the object shows the card and the card drives the
	/// object's animations.
	/// </summary>
	private void Attach(GUIGameplayHUDSkill card, GUIGameplayHUDSkillAnimHelper slot)
	{
		if (slot == null)
		{
			return;
		}
		card.gameObject = slot.gameObject;
		slot.Skill = card;
		slot.CoroutineRunner = this;
		card.AnimHelper = slot;
		card.Init();

		// The slot's object plays every animation the card asks for.
		card.PropertyChanged += (memberName, value) =>
		{
			if (memberName == "AnimationToPlayName")
			{
				slot.Play(value as string);
			}
		};

		BindingContext context = slot.GetComponentInParent<BindingContext>();
		if (context != null)
		{
			context.DataInstance = card;
		}
	}
}
