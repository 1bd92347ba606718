/*
 * War menu view model kinds: mode selection (0) or PVP (1).
 */
using UnityEngine;


public enum WarMenuViewModelType
{
    Modes,
    PVP
}
