/*
 * Serializable record naming a breakpoint, its requirements, the triggers that fire it, and its
 * action.
 */
using System;
using System.Collections.Generic;
using Core.Enums;

[Serializable]
public class UserDataBreakpointInitData
{
    public string breakpointCodeName;

    public List<UserDataBreakpointRequirement> requirements;

    public List<BreakpointTriggerType> triggers;

    public BreakpointAction action;
}
