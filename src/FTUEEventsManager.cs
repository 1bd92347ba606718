/*
 * Tracks first-time-user tutorial events and decides when each may run. On login success it builds
 * one event object per init-data entry whose type has a handler class, attaches the local user's
 * saved progress, and then allows triggering. CanTriggerEvent and TryTriggerEvent run an event
 * only if it is enabled, still NotStarted, and the global flag is on. Events saved at
 * MilestoneAchieved are completed by a coroutine that waits for the Build scene and shows their
 * reward popups while triggering is held off. Destroying the manager or calling ReInit stops any
 * event still in progress.
 */
using Assets.Scripts.Utilities.Tutorial2;
using Core.InitData;
using GameSparks.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

using Core;
using Core.Enums;
public class FTUEEventsManager : PersistentSingleton<FTUEEventsManager>
{
	/// <summary>
	/// Null until the first Init has run.
	/// </summary>
	public IEnumerable<FTUEEvent> Events { get { return ftueEvents?.Values; } }
	public bool IsInit { get { return isInit; } }
	/// <summary>
	/// Counts anything not Finished, so Skipped and Error events count as unfinished. It enumerates
	/// ftueEvents directly, so Init must have run first.
	/// </summary>
	public bool DoHaveAnyNotFinishedEvent { get { return ftueEvents.Count(e => e.Value.DBData.eventStageType != FTUEEventStageType.Finished) > 0; } }
	/// <summary>
	/// Cleared while interrupted events are being finished and set again when that coroutine ends;
	/// outside code can also toggle it.
	/// </summary>
	public bool CanTriggerEvents { get { return canTriggerEvents; } set { canTriggerEvents = value; } }


	bool isInit = false;
	Dictionary<FTUEEventType, FTUEEvent> ftueEvents;
	bool canTriggerEvents;

	#region MonoBehaviour Lifecycle
	/// <summary>
	/// Hooks Init to every login success; later logins do nothing while isInit stays true.
	/// </summary>
	protected void Start()
	{
		BackendServices.instance.onLoginSuccess += OnLoginSuccess;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Running events are stopped before the login handler is unhooked.
		EmergencyStopAllFTUEEvents();

		// Unity's bool conversion is false once the BackendServices object has been destroyed,
		// which skips the unsubscribe in that case.
		if (BackendServices.instance)
		{
			BackendServices.instance.onLoginSuccess -= OnLoginSuccess;
		}
	}

	#endregion

	#region PUBLIC METHODS
	/// <summary>
	/// Checks run in order: initialised, global flag, known type, enabled, then stage. Passing
	/// false for includeCanTriggerEventsFlag ignores the global flag, for example while interrupted
	/// events are still pending.
	/// </summary>
	public bool CanTriggerEvent(FTUEEventType eventType, bool includeCanTriggerEventsFlag = true)
	{
		if (!isInit)
		{
			Debug.LogError("FTUEEventsManager is NOT initialized!");
			return false;
		}

		if (includeCanTriggerEventsFlag && !CanTriggerEvents)
		{
			return false;
		}

		if (!ftueEvents.ContainsKey(eventType))
		{
			Debug.LogError("You are trying to TRIGGER event, which do not exist in initData, eventType: " + eventType);
			return false;
		}

		if (ftueEvents[eventType].InitData.isEnabled == false)
		{
			return false;
		}

		// Only NotStarted qualifies; Started, MilestoneAchieved, Finished, Skipped and Error all
		// return false.
		return ftueEvents[eventType].DBData.eventStageType == FTUEEventStageType.NotStarted;
	}

	public bool TryTriggerEvent(FTUEEventType eventType)
	{
		if (CanTriggerEvent(eventType))
		{
			return ftueEvents[eventType].TryRun();
		}
		return false;
	}

	/// <summary>
	/// Does not check isInit. Before Init, ftueEvents is null and the ContainsKey call throws.
	/// </summary>
	public void MarkAsSkipped(FTUEEventType eventType)
	{
		if (!ftueEvents.ContainsKey(eventType))
		{
			Debug.LogError("You are trying to SKIP event, which do not exist in initData, eventType: " + eventType);
			return;
		}

		ftueEvents[eventType].MarkAsSkipped();
	}

	public bool GetDoneStatus(FTUEEventType eventType)
	{       
		if (CheckIfEventExistOnList(eventType))
		{
			return ftueEvents[eventType].IsDone;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Error doubles as the return value for an unknown event type.
	/// </summary>
	public FTUEEventStageType GetEventStage(FTUEEventType eventType)
	{       
		if (CheckIfEventExistOnList(eventType))
		{
			return ftueEvents[eventType].DBData.eventStageType;
		}
		else
		{
			return FTUEEventStageType.Error;
		}
	}

	public string GetEventChestReward(FTUEEventType eventType)
	{       
		if (CheckIfEventExistOnList(eventType))
		{
			return ftueEvents[eventType].InitData.chestReward;
		}
		else
		{
			return string.Empty;
		}
	}

	/// <summary>
	/// Only logs an error and returns; onFinish is never invoked.
	/// </summary>
	public void CheatPassAllEvents(Action onFinish = null)
	{
		Debug.LogError("PassAllEvents cheat is not available on production builds");
		return;
	}

	public override string ToString()
	{
		var builder = new StringBuilder();
		builder.AppendLine(string.Format("FTUEEventsManager - isInit: {0}, canTriggerEvents: {1}", isInit, CanTriggerEvents));
		if (ftueEvents != null)
		{
			builder.AppendLine(string.Format("ftueEvents total count: {0}, NotStarted: {1}, Started: {2}, MilestoneAchieved: {3}, Finished: {4}, Error: {5}, Skipped: {6}, list:",
			    ftueEvents.Count,
			    ftueEvents.Count(pair => pair.Value != null && pair.Value.DBData.eventStageType == FTUEEventStageType.NotStarted),
			    ftueEvents.Count(pair => pair.Value != null && pair.Value.DBData.eventStageType == FTUEEventStageType.Started),
			    ftueEvents.Count(pair => pair.Value != null && pair.Value.DBData.eventStageType == FTUEEventStageType.MilestoneAchieved),
			    ftueEvents.Count(pair => pair.Value != null && pair.Value.DBData.eventStageType == FTUEEventStageType.Finished),
			    ftueEvents.Count(pair => pair.Value != null && pair.Value.DBData.eventStageType == FTUEEventStageType.Error),
			    ftueEvents.Count(pair => pair.Value != null && pair.Value.DBData.eventStageType == FTUEEventStageType.Skipped)
			    ));
			foreach (var ftue in ftueEvents)
			{
				builder.AppendLine(ftue.Value.ToString());
			}
		}
		else
		{
			builder.AppendLine(" - ftueEvents are null");
		}
		return builder.ToString();
	}
	#endregion
	
	#region PRIVATE METHODS
	/// <summary>
	/// Requires an earlier Init. It clears isInit so that Init rebuilds the dictionary from current
	/// init data and the local user's saved progress.
	/// </summary>
	public void ReInit()
	{
		if (!isInit)
		{
			Debug.LogError("You can't reinitialize FTUEEventsManager, when it wasn't initialized.");
			return;
		}

		EmergencyStopAllFTUEEvents();
		isInit = false;

		Init();
	}

	/// <summary>
	/// Only events in Started or MilestoneAchieved receive EmergencyStop; all other events are left
	/// untouched.
	/// </summary>
	public void EmergencyStopAllFTUEEvents()
	{
		if (ftueEvents == null)
		{
			return;
		}

		foreach (var pair in ftueEvents)
		{
			if (pair.Value.DBData.eventStageType == FTUEEventStageType.Started || pair.Value.DBData.eventStageType == FTUEEventStageType.MilestoneAchieved)
			{
				pair.Value.EmergencyStop();
			}
		}
	}

	void OnLoginSuccess()
	{
		Init();
	}

	public void Init()
	{
		if (isInit) { return; }
		ftueEvents = new Dictionary<FTUEEventType, FTUEEvent>();

		foreach (FTUEInitData initData in InitDataManager.instance.FTUEs)
		{
			var ftueEvent = GetProperFTUEEvent(initData.eventType);
			if (ftueEvent == null) { continue; }

			// Add throws if init data lists the same event type twice.
			ftueEvents.Add(initData.eventType, ftueEvent);
			ftueEvents[initData.eventType].InitData = initData;
		}

		// Saved entries whose type was not built above are ignored.
		foreach (KeyValuePair<FTUEEventType, FTUEData> ftueDBData in User.LocalUser.FTUEEvents)
		{
			if (ftueEvents.ContainsKey(ftueDBData.Key))
			{
				ftueEvents[ftueDBData.Key].DBData = ftueDBData.Value;
			}
		}

		// Triggering is switched on before the check below, which may switch it off again.
		CanTriggerEvents = true;
		isInit = true;

		CheckForInterruptedEventsWithMilestoneAchieved();
	}

	/// <summary>
	/// Collects events saved at MilestoneAchieved. If there are any, it blocks triggering and
	/// starts the coroutine that shows their rewards.
	/// </summary>
	void CheckForInterruptedEventsWithMilestoneAchieved()
	{
		var interruptedMilestoneAchievedFTUEEvents = new List<FTUEEvent>();
		foreach (var ftueEvent in ftueEvents)
		{
			if (ftueEvent.Value.DBData.eventStageType == FTUEEventStageType.MilestoneAchieved)
			{
				interruptedMilestoneAchievedFTUEEvents.Add(ftueEvent.Value);
			}
		}

		if (interruptedMilestoneAchievedFTUEEvents.Count > 0)
		{
			CanTriggerEvents = false;
			StartCoroutine(FinishInterruptedEvents(interruptedMilestoneAchievedFTUEEvents));
		}
	}

	IEnumerator FinishInterruptedEvents(List<FTUEEvent> interruptedEvents)
	{
		// The order matters: it blocks input and visibility, waits for the Build scene to load and
		// build mode to start, then lifts the block before any popup appears.
		yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, true, true).Run();

		yield return new WaitForSceneLoad(SceneName.Build).Run();
		yield return new WaitTillStartBuildMode().Run();

		yield return new SetBlend(BlendType.RaycastBlockAndVisibility, false, false).Run();
		
		for (int i = 0; i < interruptedEvents.Count; i++)
		{
			// Popups appear one after another, each waiting until hidden, in the dictionary's
			// enumeration order.
			yield return interruptedEvents[i].ShowRewardPopupAndYieldUntilHide(false);
		}

		CanTriggerEvents = true;
	}

	/// <summary>
	/// Returns null for None, TargetingEnemy and any unlisted type; Init skips those, so they never
	/// enter ftueEvents.
	/// </summary>
	FTUEEvent GetProperFTUEEvent(FTUEEventType eventType)
	{
		FTUEEvent ftueEvent = null;
		switch (eventType)
		{
			case FTUEEventType.None:
				Debug.LogError("There is no proper FTUE event class for FTUEEventType.None!");
				break;
			case FTUEEventType.WindowTest:
				ftueEvent = new FTUEEventWindowTest();
				break;
			case FTUEEventType.HeroSkill:
				ftueEvent = new FTUEEventHeroSkill();
				break;
			case FTUEEventType.InventoryItems:
				ftueEvent = new FTUEEventInventoryItems();
				break;
			case FTUEEventType.GuardianHatch:
				ftueEvent = new FTUEEventGuardianHatch();
				break;
			case FTUEEventType.ChestOpening:
				ftueEvent = new FTUEEventChestOpening();
				break;
			case FTUEEventType.TargetingEnemy:
				Debug.LogWarning("Not used event type, it should be removed: " + eventType);
				break;
			case FTUEEventType.PVPUnlockReward:
				ftueEvent = new FTUEEventPVPUnlockReward();
				break;
			case FTUEEventType.DefenceDeck:
				ftueEvent = new FTUEEventDefenceDeck();
				break;
			case FTUEEventType.FirstLevelUp:
				ftueEvent = new FTUEEventFirstLevelUp();
				break;
			case FTUEEventType.EvolveCard:
				ftueEvent = new FTUEEventEvolveCard();
				break;
			default:
				Debug.LogError("Unsupported event type: " + eventType);
				break;
		}

		return ftueEvent;
	}

	int cheatsFinished = 0;
	/// <summary>
	/// Counts completions and fires the callback once the count reaches the number of enabled
	/// events. Because the counter is never reset here, every later call fires it again.
	/// </summary>
	void OnCheatFinish(Action onCheatPassAllEventsFinished)
	{
		cheatsFinished++;

		if (cheatsFinished >= ftueEvents.Count(ftue => ftue.Value.InitData.isEnabled))
		{
			if (onCheatPassAllEventsFinished != null)
			{
				onCheatPassAllEventsFinished();
			}
		}
	}

	/// <summary>
	/// Logs an error and returns false for an unknown type; it throws if called before Init, when
	/// ftueEvents is still null.
	/// </summary>
	bool CheckIfEventExistOnList(FTUEEventType eventType)
	{
		if (!ftueEvents.ContainsKey(eventType))
		{
			Debug.LogError("You are trying to GET event, which do not exist in initData, eventType: " + eventType);
			return false;
		}

		return true;
	}
	#endregion
}
