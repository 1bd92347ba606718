/*
 * Declares the delegate types that game systems use to announce events and run checks: entity
 * hits, heals, stage, state and team changes, ground input, cards, chests and inventory, clan
 * membership, channel connections and value changes. All except EntityCheck return void and only
 * hand data to listeners. Pairs such as old/current or before/after pass both the earlier and the
 * new value, so a handler need not keep its own copy.
 */
using System;
using System.Collections.Generic;
using Core.InGameModels.Skills;
using Core.InGameModels;
using Core.InGameControllers;
using UnityEngine.UI;
using Core.Enums;
using UnityEngine;
using Core.InGameModels.Statistics;
using Assets.Scripts.InGameModels;
using Object = UnityEngine.Object;
using CielaSpike;

namespace Core.Delegates
{
	/// <summary>
	/// The first parameter is named trap; the list carries every entity passed as a trigger source
	/// in one call.
	/// </summary>
	public delegate void OnEntityTriggered(Entity trap, List<Entity> triggerSources);

	/// <summary>
	/// A predicate over one entity; any method taking an Entity and returning bool fits.
	/// </summary>
	public delegate bool EntityCheck(Entity entity);

	public delegate void OnEntityEvent(Entity entity);

	/// <summary>
	/// Carries both the per-instance DamageInstance array and a single final damage figure, plus
	/// the skill and a HitAttribute.
	/// </summary>
	public delegate void OnEntityHit(SkillOwner attacker, Entity victim, DamageInstance[] dmg, float finalDmg, Skill skill, HitAttribute attribute);

	public delegate void OnEntityHeal(SkillOwner supporter, Entity victim, float heal, Skill skill);

	/// <summary>
	/// old and current let a handler react to one transition, e.g. Preloading to Launching, by
	/// testing both values.
	/// </summary>
	public delegate void OnAttackStageChanged(Entity attacker, AttackStage old, AttackStage current);

	public delegate void OnCastStageChanged(Entity attacker, CastStage old, CastStage current);

	public delegate void OnAttackTargetChanged(Attacker attacker, Entity oldTarget, Entity newTarget);

	public delegate void OnEntityChangeTeam(Entity source, Team oldTeam, Team newTeam);

	public delegate void OnEntityStateChanged(Entity target, EntityState old, EntityState current);

	public delegate void OnEntityLostLifeChanged(Entity entity, float lostLife);

	public delegate void OnEntityDeadBodyStartFadeOut(Entity entity, float duration);

	public delegate void OnEntityViewReset(Entity entity);

	/// <summary>
	/// Passes the generated values as an int array together with the RandomPoolDataType they belong
	/// to.
	/// </summary>
	public delegate void OnEntityRandomPoolGenerated(Entity entity, RandomPoolDataType dataType, int[] vals);

	public delegate void OnEntityHandleBoost(Entity target, EntityBoost boost);

	public delegate void OnUserAddChest(UserChest chest, int chestId);

	public delegate void OnUserAddChestGoblin(UserGoblinChestWorker golbin);

	/// <summary>
	/// Start passes only a position; Hold and Stop also pass how long the input has been held.
	/// </summary>
	public delegate void OnGroundInputHold(Vector3 pos, float holdTime);

	public delegate void OnGroundInputStart(Vector3 pos);

	public delegate void OnGroundInputStop(Vector3 pos, float holdTime);

	public delegate void OnHeroInventoryChange(string heroPackageName, string itemCodeName, bool isAdd);

	public delegate void OnSpawnAnotherEntity(Entity newEntity, Entity spawnSource, int subId);

	public delegate void OnTestsFinished(bool success);

	/// <summary>
	/// before and after come together, so a handler can take the change directly, e.g. 3 to 5 gives
	/// +2.
	/// </summary>
	public delegate void OnIntValueChanged(int before, int after);

	public delegate void OnFloatValueChanged(float before, float after);

	/// <summary>
	/// Passes the Statistic and its value before and after the boost recalculation.
	/// </summary>
	public delegate void OnBoostRecalculate(Statistic stat, float valBefore, float valAfter);

	/// <summary>
	/// Passes the angle still left of the whole rotation and the angle turned in the current frame.
	/// </summary>
	public delegate void OnRotate(float fullRotationAngleLeft, float currentFrameRotationAngle);

	public delegate void OnAttackTypeChanged(Attacker attacker, AttackType current);

	public delegate void OnMoverGhostModeChange(Mover entity, bool enabled);

	public delegate void OnSkillAccept(Skill skill, Vector3 pos);

	public delegate void OnSkillCapture(Skill skill);

	public delegate void OnSkillCancel(Skill skill);

	public delegate void OnFinishGame(float finalDestructionProgress);

	public delegate void OnSkillWithBuffChanged(Entity source, ScriptableSkill skill, bool isAdding);

	/// <summary>
	/// Passes a time, a ComputeFreeType (Loading, HighFPS or AFK) and a bool named
	/// prolongsLastFreeTime.
	/// </summary>
	public delegate void OnFreeComputeTime(float time, ComputeFreeType computeFreeType, bool prolongsLastFreeTime);

	public delegate void OnUserCardRarityChange(string cardCodeName, Rarity rarity);

	public delegate void OnUserCardLevelChange(string cardCodeName, int level);

	public delegate void OnRemovedClanMember(string memberUid, ClanRemoveMemberReason removeReason);

	public delegate void OnDefendSettingsCardRemove(string cardCodeName, string instanceId);

	public delegate void OnAddedClanMember(string memberUid, ClanMemberData memberData, string clanId);

	public delegate void OnClanMemberInvitation(string userId);

	public delegate void OnClanMemberRequest(string userId);

	public delegate void OnClanRoleChange(string userId, ClanRoleType role);

	public delegate void OnRandomTabRefreshed(float[] newValues);

	/// <summary>
	/// Both channel delegates name the channel by an int id; failure passes an error string,
	/// success a data string.
	/// </summary>
	public delegate void OnChannelConnectFail(int channelId, string error);

	public delegate void OnChannelConnectSuccess(int channelId, string data);

	/// <summary>
	/// The target arrives as a two-component Vector2 named targetXZ.
	/// </summary>
	public delegate void OnMoverTargetPositionChanged(Mover entity, Vector2 targetXZ);

	/// <summary>
	/// Passes three ints, assets size, needed free space and available size, so a handler can
	/// compare them when reporting.
	/// </summary>
	public delegate void OnDownloadSizeSecureCheckError(int assetsSize, int neededFreeSpace, int availableSize);
}
