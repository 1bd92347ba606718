/*
 * Holds victory parameters for a campaign: the chest parameters plus the star count and stage. Set
 * keeps the current ChestInitData and passes the cards and amounts on to the base Set.
 * IsAnyLootAvailable decides between the claim screen and the no-loot screen.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DranoVia.Framework.MenuUI
{
  public class GUIGameplayVictoryCampaignParameters : ChestParameters
  {
    public int Stars { get; private set; }

    public int Stage { get; private set; }

    /// <summary>
    /// Unset arguments keep their defaults, so Set() stores zero stars and stage 0 and passes null
    /// cards and amounts to the base.
    /// </summary>
    public void Set(int stars = 0, List<CardsToDisplayInfo> cards = null, int? gold = null,
      int? exp = null, int? gem = null, int stage = 0)
    {
      Stage = stage;
      Stars = stars;

      Set(ChestInitData, cards, gold, exp, gem);
    }

    public bool IsAnyLootAvailable()
    {
      Debug.Log($"@@@@@@@ ISAnyLootAvailable: CardsToDisplay.Count: {CardsToDisplay.Count}, " +
                $"ExpAmountToDisplay: {ExpAmountToDisplay}, GoldAmountToDisplay: {GoldAmountToDisplay}" +
                $", GemAmountToDisplay: {GemAmountToDisplay}");
      // True if any of the four counts is positive. With no cards and zero exp, gold and gems, it
      // returns false.
      return CardsToDisplay.Count > 0 ||
             ExpAmountToDisplay > 0 ||
             GoldAmountToDisplay > 0 ||
             GemAmountToDisplay > 0;
    }
  }
}
