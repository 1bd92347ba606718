/*
 * Gold slot parameters reused for a gem amount, reported with card name Gem.
 */
using UnityEngine;
using Core.Enums;


public class GemSlotParams : GoldSlotParams
{
    public GemSlotParams(int value) : base(value)
    {

    }

    public override string CardName
    {
        get
        {
            return "Gem";
        }
    }
}
