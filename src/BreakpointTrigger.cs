/*
 * Groups breakpoints under one trigger type and checks them when Activate is called. Both Activate
 * overloads call the parameterless Check with the trigger's type, and only on the two breakpoint
 * types listed; all other breakpoints are skipped.
 */
using Core.Enums;
using System;
using System.Collections.Generic;

public class BreakpointTrigger
{
    public BreakpointTriggerType Type { get; private set; }

    public List<Breakpoint> breakpoints = new List<Breakpoint>();

    public BreakpointTrigger(BreakpointTriggerType type)
    {
        Type = type;
    }

    public void Activate()
    {
        foreach (var breakpoint in breakpoints)
        {
            if (breakpoint.Type == BreakpointType.UserData
                || breakpoint.Type == BreakpointType.OmniataChannel)
                breakpoint.Check(Type);
        }
    }

    public void Activate(object obj)
    {
        foreach (var breakpoint in breakpoints)
        {
            if (breakpoint.Type == BreakpointType.UserData
                || breakpoint.Type == BreakpointType.OmniataChannel)
                breakpoint.Check(Type);
        }
    }
}
