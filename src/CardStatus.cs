/*
 * Serializable record pairing a card code name with an isNew flag; fields default to null and
 * false.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CardStatus {
    public string baseCardCodeName;
    public bool isNew;
    public CardStatus() { }
}
