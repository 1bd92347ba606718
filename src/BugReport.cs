/*
 * Holds a bug report's title, description, canvas line arrays and sprite; only the sprite setter
 * calls NotifyProperty, so other field changes raise nothing.
 */
using Foundation.Databinding;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BugReport : ObservableObject
{
    public string Tittle { get; set; }
    public string Descrption { get; set; }

    public List<int[]> canvasLines;
    private Sprite _sprite;

    public Sprite Sprite { get { return _sprite; } set { _sprite = value; NotifyProperty("Sprite", value); } }

    public BugReport()
    {
        // Text fields start empty, not null, while canvasLines and the sprite stay null until
        // assigned.
        Tittle = string.Empty;
        Descrption = string.Empty;
    }
}
