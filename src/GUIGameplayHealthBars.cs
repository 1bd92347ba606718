/*
 * Manages the floating health bars of entities that are neither heroes nor bosses. Start registers
 * for the entity post-initialize event, waits for the local player, and then creates bars for the
 * defender's existing entities that are not Base. EntityInit hooks the hit, heal, owner and state
 * events, spawns a bar under this canvas, and leaves it hidden. A life change shows the bar, and a
 * delayed check hides it again if nothing else has changed recently. Dodged, missed and critical
 * hits also show floating text taken from a pool. OnDestroy removes the subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.InGameModels;
using Core.Enums;
using Core.InGameControllers;
using Core.InGameModels;
using Core.InGameModels.Skills;
using TMPro;
using UIPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIGameplayHealthBars : GUIViewModel
{
	/// <summary>
	/// Set in Start, and cleared in OnDestroy only if it still points to this component.
	/// </summary>
	public static GUIGameplayHealthBars instance;

	public Canvas canvas;

	public Color flashColor = new Color(1f, 1f, 1f, 1f);

	public float flashTime = 0.2f;

	public TextMeshProUGUI criticalToCopy;

	public float criticalFadeOutTime = 1f;

	public Vector2 criticalFadeOutVector = new Vector2(0f, 25f);

	public Color allyColor;

	public Color enemyColor;

	private RectTransform RectTransform;

	/// <summary>
	/// Entries are added in EntityInit. The handlers index this dictionary directly, so they expect
	/// the entity to already have a bar.
	/// </summary>
	private Dictionary<Core.InGameModels.Entity, GUIGameplayHealthBar> healthBars = new Dictionary<Core.InGameModels.Entity, GUIGameplayHealthBar>();

	/// <summary>
	/// The time of each entity's most recent life change, read by TryHideAfterLifeChange.
	/// </summary>
	private Dictionary<Core.InGameModels.Entity, float> lastHpChanges = new Dictionary<Core.InGameModels.Entity, float>();

	/// <summary>
	/// Floating texts are reused from this pool instead of being created again for every hit.
	/// </summary>
	private Queue<TextMeshProUGUI> freeTextOverHeadPool = new Queue<TextMeshProUGUI>();

	public static void EnableDebugHPBars() { }

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Core.InGameModels.Entity.onAnyEntityPostInitialized -= OnEntityInit;
		if (instance == this)
		{
			instance = null;
		}
		// The bool conversion skips entities that Unity has already destroyed before their events
		// are unsubscribed.
		foreach (Core.InGameModels.Entity key in healthBars.Keys)
		{
			if ((bool)key)
			{
				key.onHandleHit -= OnHandleHit;
				key.onHandleHeal -= OnHandleHeal;
				key.onStateChanged -= OnEntityStateChanged;
				key.onOwnerChanged -= OnOwnerChanged;
			}
		}
	}

	private static void EnableDebugForHPBar(Core.InGameModels.Entity entity, GUIGameplayHealthBar healthBar) { }

	private IEnumerator Start()
	{
		instance = this;
		Core.InGameModels.Entity.onAnyEntityPostInitialized += OnEntityInit;
		RectTransform = GetComponent<RectTransform>();
		if ((bool)criticalToCopy)
		{
			criticalToCopy.gameObject.SetActive(false);
		}
		// Waits frame by frame, because the team colour check needs the local player.
		while (Player.LocalPlayer == null)
		{
			yield return null;
		}
		foreach (Core.InGameModels.Entity entity2 in DestroyableSingleton<Core.GameplayManager>.instance.PlayerDefender.Entities)
		{
			if (!EntityCategoryHelper.HasCategory(entity2, EntityCategory.Base))
			{
				OnEntityInit(entity2);
			}
		}
	}

	private void OnEntityInit(Core.InGameModels.Entity entity)
	{
		// Heroes and bosses get no bar through this path.
		if (!EntityCategoryHelper.HasCategory(entity, EntityCategory.Hero) && !EntityCategoryHelper.HasCategory(entity, EntityCategory.Boss))
		{
			StartCoroutine(EntityInit(entity));
		}
	}

	private IEnumerator EntityInit(Core.InGameModels.Entity entity)
	{
		while (Player.LocalPlayer == null)
		{
			yield return null;
		}
		// Handlers and a bar are added only when the tutorial is finished, when its stage is at
		// least 35, or when the entity is not a hero.
		if (User.LocalUser.TutorialFinished || (int)User.LocalUser.TutorialStage >= 35 || !entity.IsHero)
		{
			entity.onHandleHit += OnHandleHit;
			entity.onHandleHeal += OnHandleHeal;
			entity.onOwnerChanged += OnOwnerChanged;
			GameObject healthBarGO = AssetPool.LoadPrefabInstanceForGUI(Singleton<GUIGameplay>.instance.AssetList.GetPrefab("HealthBarWithLevel"), AssetType.HealthBarPrefab, Vector3.zero, Quaternion.identity, RectTransform);
			GUIGameplayHealthBar healthBarSlider = healthBarGO.GetComponentInChildren<GUIGameplayHealthBar>();
			// The colour is set before SetBorderRarity, because that method copies the current
			// progress colour into the rarity colour.
			healthBarSlider.SetProgressColor((entity.Team != Player.LocalPlayer.Team) ? enemyColor : allyColor);
			healthBarSlider.SetBorderRarity(entity.InitData.rarity);
			FollowTransformOnCanvas follower = healthBarSlider.follower;
			follower.SetTarget(entity.EntityView.RendSettings.healthBarOrigin, Vector3.zero, canvas);
			follower.updateInterval = 0.03f;
			healthBarGO.name = healthBarGO.name + "_" + entity.name;
			healthBars[entity] = healthBarSlider;
			// The bar starts at the entity's current life progress and is then hidden until the
			// first life change.
			healthBarSlider.SetProgressValue(entity.LifeProgress);
			healthBarSlider.gameObject.SetActive(true);
			HideHealthBar(healthBarSlider, entity);
			entity.onStateChanged += OnEntityStateChanged;
		}
	}

	private void OnOwnerChanged(Core.InGameModels.Entity entity, Player owner)
	{
		GUIGameplayHealthBar value = null;
		if (healthBars.TryGetValue(entity, out value))
		{
			value.SetProgressColor((entity.Team != Player.LocalPlayer.Team) ? enemyColor : allyColor);
		}
	}

	private void OnEntityStateChanged(Core.InGameModels.Entity target, EntityState before, EntityState after)
	{
		// Coroutines can run only on an active object, which is why activeInHierarchy is checked
		// first.
		if (after == EntityState.Dead && base.gameObject.activeInHierarchy)
		{
			StartCoroutine(HideCoroutine(target));
		}
	}

	private IEnumerator HideCoroutine(Core.InGameModels.Entity entity)
	{
		// Waits one frame, then resets the bar to full and hides it.
		yield return null;
		healthBars[entity].SetProgressValue(1f);
		healthBars[entity].Hide();
	}

	private void OnHandleHeal(SkillOwner supporter, Core.InGameModels.Entity victim, float heal, Skill skill)
	{
		// A heal reaches the bar only when it comes from a skill or the amount is negative. The
		// amount is negated before being passed on as damage, and the bar flashes green.
		if (skill != null || heal < 0)
		{
			if (base.gameObject.activeSelf)
			{
				OnEntityLostLifeChange(supporter, victim, 0f - heal, skill);
				StartCoroutine(UpdateHpBarColorFromHit(victim, Color.green));
			}
		}
	}

	private void OnHandleHit(SkillOwner attacker, Core.InGameModels.Entity victim, DamageInstance[] dmg, float totalDmg, Skill skill, HitAttribute attribute)
	{
		// Hits without a skill are ignored. The this == null check catches a component that has
		// already been destroyed.
		if (this == null || !base.gameObject.activeSelf || !(skill != null))
		{
			return;
		}
		bool updateBar = true;
		if (attacker != null && attacker.OwnerType == SkillOwner.OwnerTypeEnum.Entity)
		{
			// A dodge with zero damage, or a miss, shows text and leaves the bar untouched. A
			// critical hit shows text and still updates the bar.
			if ((attribute & HitAttribute.Dodged) != 0 && totalDmg == 0f)
			{
				if (base.gameObject.activeInHierarchy)
				{
					StartCoroutine(ShowTextOver(victim, "Dodged"));
				}
				updateBar = false;
			}
			else if ((attribute & HitAttribute.Missed) != 0)
			{
				if (base.gameObject.activeInHierarchy)
				{
					StartCoroutine(ShowTextOver(victim, "Missed"));
				}
				updateBar = false;
			}
			else if ((attribute & HitAttribute.Critical) != 0 && base.gameObject.activeInHierarchy)
			{
				StartCoroutine(ShowTextOver(victim, "Critical"));
			}
		}
		if (updateBar)
		{
			OnEntityLostLifeChange(attacker, victim, totalDmg, skill);
			if (base.gameObject.activeInHierarchy)
			{
				StartCoroutine(UpdateHpBarColorFromHit(victim));
			}
		}
	}

	private void OnEntityLostLifeChange(SkillOwner owner, Core.InGameModels.Entity entity, float dmg, Skill skill)
	{
		// Without a skill, a change of zero or less is ignored.
		if ((skill == null && dmg <= 0f) || !base.gameObject.activeSelf)
		{
			return;
		}
		GUIGameplayHealthBar gUIGameplayHealthBar = healthBars[entity];
		gUIGameplayHealthBar.SetProgressValue(entity.LifeProgress);
		// The timestamp lets an earlier delayed hide see that a newer change has happened.
		lastHpChanges[entity] = Time.time;
		// A dead entity's bar is updated but not shown.
		if (entity.State != EntityState.Dead)
		{
			gUIGameplayHealthBar.ShowHealthBar();
			gUIGameplayHealthBar.follower.UpdateNow();
			gUIGameplayHealthBar.SetProgressValue(entity.LifeProgress);
		}
		if (base.gameObject.activeInHierarchy)
		{
			StartCoroutine(TryHideAfterLifeChange(entity, gUIGameplayHealthBar));
		}
	}

	/// <summary>
	/// For 0.25 seconds the blink power follows the view's HitBlinkValue, then it is set to 0. A
	/// null colour blinks white.
	/// </summary>
	private IEnumerator UpdateHpBarColorFromHit(Core.InGameModels.Entity victim, Color? color = null)
	{
		float startTime = Time.time;
		float endTime = Time.time + 0.25f;
		GUIGameplayHealthBar healthBar = healthBars[victim];
		healthBar.SetHitBlinkColor(color);
		while (Time.time < endTime)
		{
			healthBar.SetHitBlinkPower(victim.EntityView.HitBlinkValue);
			yield return null;
		}
		healthBar.SetHitBlinkPower(0f);
	}

	/// <summary>
	/// Switches the image to flashColor for flashTime seconds, then restores its previous colour.
	/// </summary>
	private IEnumerator UpdateFillImageColor(Image image)
	{
		Color prevColor = image.color;
		image.color = flashColor;
		yield return new WaitForSeconds(flashTime);
		image.color = prevColor;
	}

	private IEnumerator TryHideAfterLifeChange(Core.InGameModels.Entity entity, GUIGameplayHealthBar hpBar)
	{
		// For example, a change at 10 schedules a check at 12. A second change at 11 makes the
		// first check fail, because 11 + 1.5 is later than 12. The second change's own check at 13
		// then hides the bar.
		yield return new WaitForSeconds(2f);
		float lasthpChange = lastHpChanges[entity];
		if (entity.State != EntityState.Dead && lasthpChange + 1.5f < Time.time)
		{
			HideHealthBar(hpBar, entity);
		}
	}

	private IEnumerator ShowTextOver(Core.InGameModels.Entity victim, string text)
	{
		TextMeshProUGUI toShow = null;
		if (freeTextOverHeadPool.Count > 0)
		{
			toShow = freeTextOverHeadPool.Dequeue();
		}
		else
		{
			toShow = UnityEngine.Object.Instantiate(criticalToCopy);
			toShow.rectTransform.SetParent(criticalToCopy.rectTransform.parent);
		}
		toShow.gameObject.SetActive(true);
		toShow.text = text;
		RectTransform transToShow = toShow.rectTransform;
		float endTime = Time.time + criticalFadeOutTime;
		while (endTime > Time.time)
		{
			// Progress goes from 0 to 1 over criticalFadeOutTime. Alpha follows sin(progress * π),
			// rising to about 1 halfway through and falling back toward 0. The text tracks the
			// victim each frame, starting 20 units above the bar origin and drifting along
			// criticalFadeOutVector.
			float progress = 1f - (endTime - Time.time) / criticalFadeOutTime;
			transToShow.anchoredPosition = canvas.WorldToCanvas(victim.EntityView.HealthBarOriginPos) + Vector2.up * (20f + criticalFadeOutVector.y * progress) + Vector2.right * (criticalFadeOutVector.x * progress);
			toShow.color = new Color(toShow.color.r, toShow.color.g, toShow.color.b, Mathf.Sin(progress * 3.1415f));
			yield return null;
		}
		// Hidden and returned to the pool so a later hit can reuse it.
		toShow.gameObject.SetActive(false);
		freeTextOverHeadPool.Enqueue(toShow);
	}

	private void HideHealthBar(GUIGameplayHealthBar healthBar, Core.InGameModels.Entity entity)
	{
		healthBar.Hide();
	}
}
