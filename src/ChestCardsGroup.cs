/*
 * Serializable record for a named group of weighted cards, with a stored weight sum and a flag to
 * always give cards.
 */
using System;
using System.Collections.Generic;
using Core.Enums;
using UnityEngine;

[Serializable]
public class ChestCardsGroup
{
	public string chestCardsGroupCodeName;
    public float weightSum;
    public bool forceJustGiveCards;
    public List<CardWeight> cardWeights = new List<CardWeight>();
}
