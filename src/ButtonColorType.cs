/*
 * Button colour choices, with None as zero followed by seven named colours.
 */
using UnityEngine;

public enum ButtonColorType
{
    None,
    Blue,
    Cyan,
    Orange,
    Green,
    Red,
    Yellow,
    Teal
}
