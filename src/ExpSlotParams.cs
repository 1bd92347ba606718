/*
 * Gold slot parameters reused for an exp amount, reported with card name Exp.
 */
using UnityEngine;
using Core.Enums;


public class ExpSlotParams : GoldSlotParams
{
    public ExpSlotParams(int amount) : base(amount)
    {

    }

    public override string CardName
    {
        get
        {
            return "Exp";
        }
    }
}
