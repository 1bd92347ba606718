using System;
using System.Collections;
using System.Collections.Generic;
using Core.Enums;
using UnityEngine;

/// <summary>
/// The cards that come out of an opened chest, laid out on an ellipse under the chest: the
/// selected card sits in front (angle 0, full size) and the others around the ellipse, smaller
/// toward the back. Gold, gems and experience come first, then the cards from the lowest rarity
/// up. A card sent to the deck leaves the set at once (the next one becomes selected), right after the set
/// raises onAnyCardToDeckStart with the card's name; onAnyCardToDeckDone follows when it has reached the deck.
/// </summary>
public class CardSet : MonoBehaviour
{
	/// <summary>
	/// Prefab of one card: a holder whose child carries the CardSlot (the slot moves its parent).
	/// </summary>
	public GameObject cardSlotPrefab;

	public float semiMajorAxis = 1.5f;
	public float semiMinorAxis = 1f;
	public float minScaleFactor = 0.6f;
	public float maxScaleFactor = 1f;

	/// <summary>
	/// Seconds a turn of the set by one card takes.
	/// </summary>
	public float rotationDuration = 0.25f;

	public event Action<string> onAnyCardToDeckStart;
	public event Action<string> onAnyCardToDeckDone;

	private readonly List<CardSlot> slots = new List<CardSlot>();
	private readonly List<CardSlot> leaving = new List<CardSlot>();
	private ChestUI3D chest;

	/// <summary>
	/// Cards still in the set.
	/// </summary>
	public int Count
	{
		get { return slots.Count; }
	}

	public CardSlot CurrentSelected
	{
		get { return slots.Count > 0 ? slots[0] : null; }
	}

	public CardSlot NextSelected
	{
		get { return slots.Count > 1 ? slots[1] : null; }
	}

	public bool IsAnimating { get; private set; }

	/// <summary>
	/// How many cards the chests have shown so far (each opening of a chest shows one); it only
	/// grows.
	/// </summary>
	public int CountShowedCards { get; private set; }

	private float AngleStep
	{
		get { return slots.Count > 0 ? 360f / slots.Count : 0f; }
	}

	/// <summary>
	/// Replaces the cards with those of the chest; they start hidden.
	/// </summary>
	public void Initialize(ChestParameters parameters, ChestUI3D chest)
	{
		ClearRemainsCards();
		if (this.chest != null)
		{
			this.chest.onStateChanged -= OnChestStateChanged;
		}
		this.chest = chest;
		if (chest != null)
		{
			chest.onStateChanged += OnChestStateChanged;
		}

		List<CardSlotParams> cards = new List<CardSlotParams>();
		if (parameters.GoldAmountToDisplay > 0)
		{
			cards.Add(new GoldSlotParams(parameters.GoldAmountToDisplay));
		}
		if (parameters.GemAmountToDisplay > 0)
		{
			cards.Add(new GemSlotParams(parameters.GemAmountToDisplay));
		}
		if (parameters.ExpAmountToDisplay > 0)
		{
			cards.Add(new ExpSlotParams(parameters.ExpAmountToDisplay));
		}
		if (parameters.CardsToDisplay != null)
		{
			List<ChestParameters.CardsToDisplayInfo> sorted = new List<ChestParameters.CardsToDisplayInfo>(parameters.CardsToDisplay);
			sorted.RemoveAll(c => c == null || c.GameCardFromChest == null);
			sorted.Sort((a, b) => a.GameCardFromChest.rarity.CompareTo(b.GameCardFromChest.rarity));
			foreach (ChestParameters.CardsToDisplayInfo card in sorted)
			{
				cards.Add(new GameCardSlotParams(card.GameCardFromChest, card.Amount));
			}
		}

		float step = cards.Count > 0 ? 360f / cards.Count : 0f;
		for (int i = 0; i < cards.Count; i++)
		{
			GameObject holder = Instantiate(cardSlotPrefab, transform);
			CardSlot slot = holder.GetComponentInChildren<CardSlot>(true);
			slot.onCardToDeckStart += OnCardToDeckStart;
			slots.Add(slot);
			slot.Initialize(chest, cards[i], i * step, this);
			slot.onCardToDeckDone += OnCardToDeckDone;
			slot.IsEnabled = false;
		}
	}

	public void Show(bool value)
	{
		gameObject.SetActive(value);
	}

	/// <summary>
	/// Turns the set by one card: a positive direction brings the next card to the front, a
	/// negative one the previous card. Ignored while turning or with fewer than two cards.
	/// </summary>
	public void Rotate(int direction)
	{
		if (IsAnimating || direction == 0 || slots.Count < 2 || !gameObject.activeInHierarchy)
		{
			return;
		}
		StartCoroutine(RotateCoroutine(direction > 0 ? 1 : -1));
	}

	public void StopInitialParticleTrail()
	{
		foreach (CardSlot slot in slots)
		{
			if (slot != null)
			{
				slot.IsAnimated = false;
			}
		}
	}

	/// <summary>
	/// Sends every card to the deck without the deck events (used once a choice is made).
	/// </summary>
	public void PlayToDeckNoEventOnAll()
	{
		foreach (CardSlot slot in slots)
		{
			if (slot != null)
			{
				slot.IsEnabled = true;
				slot.ToDeckNoEvent();
			}
		}
	}

	/// <summary>
	/// Removes the cards left in the set, and those still flying to the deck.
	/// </summary>
	public void ClearRemainsCards()
	{
		StopAllCoroutines();
		IsAnimating = false;
		foreach (CardSlot slot in slots)
		{
			DestroySlot(slot);
		}
		foreach (CardSlot slot in leaving)
		{
			DestroySlot(slot);
		}
		slots.Clear();
		leaving.Clear();
	}

	private IEnumerator RotateCoroutine(int direction)
	{
		IsAnimating = true;
		float step = AngleStep;
		float total = -direction * step;
		float turned = 0f;
		float time = 0f;
		while (time < rotationDuration)
		{
			time += Time.deltaTime;
			float target = total * Mathf.Clamp01(rotationDuration > 0f ? time / rotationDuration : 1f);
			float delta = target - turned;
			turned = target;
			foreach (CardSlot slot in slots)
			{
				slot.MoveBy(delta);
			}
			yield return null;
		}
		if (turned != total)
		{
			foreach (CardSlot slot in slots)
			{
				slot.MoveBy(total - turned);
			}
		}

		if (direction > 0)
		{
			CardSlot first = slots[0];
			slots.RemoveAt(0);
			slots.Add(first);
		}
		else
		{
			CardSlot last = slots[slots.Count - 1];
			slots.RemoveAt(slots.Count - 1);
			slots.Insert(0, last);
		}
		IsAnimating = false;
	}

	private void OnChestStateChanged(ChestState previous, ChestState current)
	{
		if (current == ChestState.Opening && CurrentSelected != null)
		{
			CountShowedCards++;
		}
	}

	private void OnDestroy()
	{
		if (chest != null)
		{
			chest.onStateChanged -= OnChestStateChanged;
		}
	}

	private void OnCardToDeckStart(CardSlot slot)
	{
		// Raised while the card is still the selected one, so listeners see the card that goes.
		if (onAnyCardToDeckStart != null)
		{
			onAnyCardToDeckStart(slot.CardName);
		}
		if (slots.Remove(slot))
		{
			leaving.Add(slot);
			float step = AngleStep;
			for (int i = 0; i < slots.Count; i++)
			{
				slots[i].MoveTo(i * step);
			}
		}
	}

	private void OnCardToDeckDone(CardSlot slot)
	{
		string cardName = slot.CardName;
		leaving.Remove(slot);
		slots.Remove(slot);
		DestroySlot(slot);
		if (onAnyCardToDeckDone != null)
		{
			onAnyCardToDeckDone(cardName);
		}
	}

	private void DestroySlot(CardSlot slot)
	{
		if (slot == null)
		{
			return;
		}
		slot.onCardToDeckStart -= OnCardToDeckStart;
		slot.onCardToDeckDone -= OnCardToDeckDone;
		Destroy(slot.RealTransform != null ? slot.RealTransform.gameObject : slot.gameObject);
	}
}
