/*
 * Popup priority levels, numbered 0 to 2 in declaration order.
 */
using UnityEngine;

public enum PopupPriority
{
    Normal,
    ConnectionProblem,
    System,
}
