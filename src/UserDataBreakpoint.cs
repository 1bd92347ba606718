/*
 * Defines a breakpoint that runs its action when the local user's values meet every listed
 * requirement. Each requirement names a user value, a threshold and a comparison, which are
 * evaluated through the base CheckComparison.
 */
using Core.Enums;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UserDataBreakpointRequirement
{
    public BreakpointUserDataRequirementType type;
    public float comparisonValue;
    public BreakpointComparisonType comparison;
}

public class UserDataBreakpoint : Breakpoint
{
    public override BreakpointType Type
        => BreakpointType.UserData;

    public BreakpointAction Action { get; private set; }

    private List<UserDataBreakpointRequirement> requirements;


    public UserDataBreakpoint(string breakpointCodeName, List<UserDataBreakpointRequirement> requirements, BreakpointAction action)
    {
        Action = action;
        this.requirements = requirements;
        BreakpointCodeName = breakpointCodeName;
    }

    public override void Check(BreakpointTriggerType triggerType)
    {
        // Every requirement must pass: the first failure returns without running Action, and an
        // empty list runs Action at once.
        foreach (var req in requirements)
        {
            if (!CheckRequirement(req))
                return;
        }
        Action.Run();
    }

    private bool CheckRequirement(UserDataBreakpointRequirement req)
    {
        switch (req.type)
        {
            case BreakpointUserDataRequirementType.Gold:
                return CheckComparison(User.LocalUser.Gold, req.comparisonValue, req.comparison);
            case BreakpointUserDataRequirementType.Gems:
                return CheckComparison(User.LocalUser.Gems, req.comparisonValue, req.comparison);
            case BreakpointUserDataRequirementType.PvPAttackLoses:
                return CheckComparison(User.LocalUser.LosesAttacks, req.comparisonValue, req.comparison);
            case BreakpointUserDataRequirementType.PvPAttackWins:
                return CheckComparison(User.LocalUser.WinsAttacks, req.comparisonValue, req.comparison);
            case BreakpointUserDataRequirementType.PvPDefenceLoses:
                // Defence losses are derived as total losses minus attack losses; for example, 10
                // losses with 4 from attacks gives 6.
                return CheckComparison(User.LocalUser.Loses - User.LocalUser.LosesAttacks, req.comparisonValue, req.comparison);
        }
        // An unhandled requirement type logs an error and fails, which blocks the action.
        Debug.LogError("Unsupported requirement type: " + req.type + " in " + BreakpointCodeName);
        return false;
    }
}
