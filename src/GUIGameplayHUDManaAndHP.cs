/*
 * Shows either the local player's mana or the hero's health as a fill fraction plus a
 * "current/max" text, chosen by containerType. Start calls Initialize, which reads the current and
 * max values and subscribes to the matching events. If the local player does not exist yet,
 * Initialize retries through InitCoroutine. Every mana change, heal or hit sets a target value
 * that UpdateValue applies at once, and OnDestroy removes the subscriptions.
 */
using System.Collections;
using Assets.Scripts.InGameModels;
using Core;
using Core.InGameControllers;
using Core.InGameModels;
using Core.InGameModels.Skills;
using UnityEngine;

public class GUIGameplayHUDManaAndHP : GUIViewModel
{

	/// <summary>
	/// Selects which resource is shown; it is read in Initialize.
	/// </summary>
	public ContainerType containerType;
    public GameObject manaGlow;

	private float currentPercentValue;
	private string valueTextWithMax;
	private string animationToPlayName;

	private bool isInit = false;
	private bool isValueUpdating = false;

	private float currentValue;
	private float maxValue;
	/// <summary>
	/// valueUpdateTo is the raw target from the latest event; valueUpdateFrom is the displayed
	/// value captured when an update began.
	/// </summary>
	private float valueUpdateTo;
	private int valueUpdateFrom;

	private Mover hero;

	#region VIEW MODEL PROPERTIES

	public float CurrentPercentValue
	{
		get
		{
			return currentPercentValue;
		}
		set
		{
			currentPercentValue = value;
			NotifyProperty("CurrentPercentValue", CurrentPercentValue);
		}
	}

	public string ValueTextWithMax
	{
		get
		{
			return valueTextWithMax;
		}
		set
		{
			// Formats the incoming number text with the max as "current/max" (for example, "50"
			// with max 100 becomes "50/100") and asks the view to play the ValueChanged animation.
			if(!value.Equals(valueTextWithMax))
			{
				valueTextWithMax = string.Format("{0}/{1}", value, maxValue);
				NotifyProperty("ValueTextWithMax", ValueTextWithMax);
				AnimationToPlayName = "ValueChanged";
			}
		}
	}

	public string AnimationToPlayName
	{
		get
		{
			return animationToPlayName;
		}
		set
		{
			animationToPlayName = value;
			NotifyProperty("AnimationToPlayName", AnimationToPlayName);
		}
	}

	#endregion

    public void ShowManaGlow()
    {
        manaGlow.SetActive(true);
    }

    public void HideManaGlow()
    {
        manaGlow.SetActive(false);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (Player.LocalPlayer)
        {
            Player.LocalPlayer.onManaChanged -= OnManaChanged;
        }

        if (hero)
        {
            hero.onHandleHeal -= OnHandleHeal;
            hero.onHandleHit -= OnHandleHit;
        }
    }

    void Start ()
	{
		this.Initialize();
	}

	private void Initialize()
	{
		this.isInit = false;

		// Without a local player no values can be read, so initialization is deferred to
		// InitCoroutine, which calls back here.
		if(Player.LocalPlayer == null)
		{
			currentValue = 0;
			StartCoroutine(this.InitCoroutine());
			return;
		}

		switch (containerType)
		{
			case ContainerType.Mana:
				this.currentValue = GameMath.ManaAndHealthDisplayed(Player.LocalPlayer.Mana);
				this.maxValue = GameMath.ManaAndHealthDisplayed(Player.LocalPlayer.MaxMana);
				
				Player.LocalPlayer.onManaChanged += OnManaChanged;
				break;

			case ContainerType.Health:
				// Health mode requires the local player to be a PlayerAttacker with a hero.
				this.hero = (Player.LocalPlayer as PlayerAttacker).Hero;

				this.currentValue = GameMath.ManaAndHealthDisplayed(this.hero.Life);
				this.maxValue = GameMath.ManaAndHealthDisplayed(this.hero.MaxLife);

				hero.onHandleHeal += OnHandleHeal;
				hero.onHandleHit += OnHandleHit;
				break;
		}

		// The percent is current over max; for example, 30 of 120 gives 0.25.
		this.CurrentPercentValue = currentValue / maxValue;
		this.ValueTextWithMax = TextFormat.Number(GameMath.ManaAndHealthDisplayed(currentValue));

		this.isInit = true;
	}

	private IEnumerator InitCoroutine()
	{
		Debug.LogWarning("Local Player not found. Waiting for him...");

		while(true)
		{
			// Scaling by timeScale keeps the real-time interval near 0.1 s, because WaitForSeconds
			// counts scaled time: at timeScale 2 it waits 0.2 scaled seconds.
			yield return new WaitForSeconds(0.1f * Time.timeScale);

			if(Player.LocalPlayer != null)
			{
				Debug.LogWarning("Local Player FOUND !");
				this.Initialize();
				yield break;
			}
		}
	}

	void OnManaChanged(Player player, float value)
	{
		// The start value is recorded only when no update is already in progress.
		if (this.isValueUpdating == false)
		{
			this.valueUpdateFrom = GameMath.ManaAndHealthDisplayed(currentValue);
		}
		// Mana passes the new value in the event, while health reads hero.Life instead.
		this.valueUpdateTo = value;
		isValueUpdating = true;

		this.UpdateValue();
	}

	void OnHandleHeal(SkillOwner supporter, Entity victim, float heal, Skill skill)
	{
		if (this.isValueUpdating == false)
		{
			this.valueUpdateFrom = GameMath.ManaAndHealthDisplayed(currentValue);
		}

		this.valueUpdateTo = hero.Life;
		this.isValueUpdating = true;

		this.UpdateValue();
	}

	void OnHandleHit(SkillOwner attacker, Entity victim, DamageInstance[] dmg, float totalDmg, Skill skill, HitAttribute attribute)
	{
		if (this.isValueUpdating == false)
		{
			this.valueUpdateFrom = GameMath.ManaAndHealthDisplayed(currentValue);
		}
		this.valueUpdateTo = hero.Life;
		this.isValueUpdating = true;

		this.UpdateValue();
	}

	/// <summary>
	/// Applies the target immediately. The percent always updates, but the text changes only when
	/// the displayed value differs from before, so the ValueChanged animation is not replayed for
	/// changes that don't show.
	/// </summary>
	private void UpdateValue()
	{
		int prevValue = GameMath.ManaAndHealthDisplayed(currentValue);

		currentValue = valueUpdateTo;
		this.CurrentPercentValue = currentValue / maxValue;

		if(GameMath.ManaAndHealthDisplayed(currentValue) != prevValue)
		{
			this.ValueTextWithMax = TextFormat.Number(GameMath.ManaAndHealthDisplayed(currentValue));
		}
	}

    public enum ContainerType { Mana, Health }
}
