/*
 * Popup kinds: Normal (0) or Payment (1).
 */
using UnityEngine;

public enum PopupType
{
    Normal,
    Payment,
}
