/*
 * Base for breakpoints that are checked when a trigger fires. Subclasses override Type and
 * whichever Check overload they support; the base overloads only log an error. CheckComparison
 * tests a value against a threshold with the chosen operator.
 */
using Core.Enums;
using UnityEngine;

public abstract class Breakpoint
{
    public virtual BreakpointType Type
        => BreakpointType.None;

    public string BreakpointCodeName { get; protected set; }

    protected Breakpoint()
    {
    }

    public virtual void Check(BreakpointTriggerType triggerType)
    {
        Debug.LogError("Unsupported trigger by this breakpoint: " + Type);
    }

    public virtual void Check(object obj, BreakpointTriggerType triggerType)
    {
        Debug.LogError("Unsupported trigger by this breakpoint: " + Type);
    }

    public bool CheckComparison(float value, float comparisonValue, BreakpointComparisonType comparison)
    {
        switch (comparison)
        {
            case BreakpointComparisonType.Less:
                return value < comparisonValue;
            case BreakpointComparisonType.ELess:
                return value <= comparisonValue;
            case BreakpointComparisonType.Greater:
                return value > comparisonValue;
            case BreakpointComparisonType.EGreater:
                return value >= comparisonValue;
            case BreakpointComparisonType.Equal:
                // Equal allows a tolerance of 0.0001, so 5 and 5.00005 compare equal while 5 and
                // 5.001 do not.
                return Mathf.Abs(value - comparisonValue) < 0.0001f;
        }
        // Any other comparison value logs an error and returns false.
        Debug.LogError("Unsupported breakpoint comparison: " + comparison + " in breakpoint " + BreakpointCodeName);
        return false;
    }
}
