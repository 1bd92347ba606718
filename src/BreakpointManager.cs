/*
 * Waits in a coroutine until the backend reports a login, then builds one BreakpointTrigger per
 * trigger type, hooks the PvP and campaign score events to their triggers, attaches each
 * downloaded breakpoint to every trigger it lists, and fires the game-start trigger a frame later.
 * The trigger dictionary is shared by all these steps and stays null until login, so calling
 * OnDataDownloadedFromDB earlier would throw.
 */
using System.Collections.Generic;

public class BreakpointManager : PersistentSingleton<BreakpointManager>
{
    /// <summary>
    /// Once built, this holds every BreakpointTriggerType value, so lookups by type never miss a
    /// key.
    /// </summary>
    private Dictionary<Core.Enums.BreakpointTriggerType, BreakpointTrigger> triggerTypeToTrigger;
    public List<UserDataBreakpointInitData> userDataBreakpointsInit = new List<UserDataBreakpointInitData>();

    public void OnDataDownloadedFromDB(List<UserDataBreakpointInitData> userDataBreakpointsInit)
    {
        foreach (var userDataBreakpointInit in userDataBreakpointsInit)
        {
            // One UserDataBreakpoint instance is created per entry and shared by all triggers that
            // entry names.
            RegisterBreakpointForTriggers(userDataBreakpointInit.triggers, new UserDataBreakpoint(
                userDataBreakpointInit.breakpointCodeName, 
                userDataBreakpointInit.requirements, 
                userDataBreakpointInit.action));
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnRegisterTriggersForEvents();
    }

    private System.Collections.IEnumerator Start()
    {
        // Polls once per second rather than every frame.
        while (!BackendServices.instance.IsLoggedIn)
        {
            yield return new UnityEngine.WaitForSeconds(1.0f);
        }
        RegisterTriggersForEvents();

        OnDataDownloadedFromDB(userDataBreakpointsInit);

        yield return null;

        triggerTypeToTrigger[Core.Enums.BreakpointTriggerType.OnGameStart].Activate();
    }

    private void RegisterTriggersForEvents()
    {
        // initialize triggers
        triggerTypeToTrigger = new Dictionary<Core.Enums.BreakpointTriggerType, BreakpointTrigger>();
        foreach (Core.Enums.BreakpointTriggerType trigger in System.Enum.GetValues(typeof(Core.Enums.BreakpointTriggerType)))
        {
            triggerTypeToTrigger[trigger] = new BreakpointTrigger(trigger);
        }


        // register code triggers
        GlobalResponse.onPvpBattleScoreReceived += triggerTypeToTrigger[Core.Enums.BreakpointTriggerType.OnPvPBattleEnd].Activate;
        GlobalResponse.onCampaignScoreReceived += triggerTypeToTrigger[Core.Enums.BreakpointTriggerType.OnCampaignBattleEnd].Activate;
    }

    private void UnRegisterTriggersForEvents()
    {
        // Covers destruction before login, when Start never built the dictionary.
        if (triggerTypeToTrigger != null)
        {
            // Uses the same trigger instances whose Activate was added, so the delegates match and
            // are removed.
            GlobalResponse.onPvpBattleScoreReceived -= triggerTypeToTrigger[Core.Enums.BreakpointTriggerType.OnPvPBattleEnd].Activate;
            GlobalResponse.onCampaignScoreReceived -= triggerTypeToTrigger[Core.Enums.BreakpointTriggerType.OnCampaignBattleEnd].Activate;
        }
    }

    private void RegisterBreakpointForTriggers(List<Core.Enums.BreakpointTriggerType> triggers, Breakpoint breakpoint)
    {
        foreach (Core.Enums.BreakpointTriggerType trigger in triggers)
        {
            RegisterBreakpointForTrigger(trigger, breakpoint);
        }
    }

    private void RegisterBreakpointForTrigger(Core.Enums.BreakpointTriggerType triggerType, Breakpoint breakpoint)
    {
        var trigger = triggerTypeToTrigger[triggerType];
        // A trigger type listed twice for one breakpoint adds it twice here.
        trigger.breakpoints.Add(breakpoint);
        // don't need to register anything the game triggers the breakpoints

    }

}
