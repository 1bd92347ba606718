using System;
using Core.Enums;
using UnityEngine;

/// <summary>
/// What a breakpoint does once its requirements hold (UserDataBreakpointInitData.action). A
/// Popup action shows the special offer of the promotion named by promotionId in the base.
/// </summary>
[Serializable]
public class BreakpointAction
{
	public BreakpointActionType type;
	public string promotionId;

	public void Run()
	{
		switch (type)
		{
			case BreakpointActionType.Popup:
				PromotionData promotion = PersistentSingleton<ShopManager>.instance.promotionsList.FindPromotionById(promotionId);
				if (promotion == null)
				{
					Debug.LogError("BreakpointAction: no promotion with id " + promotionId);
					return;
				}
				// The offer window belongs to the base scene; in a battle there is nowhere to show it.
				if (Singleton<GUIBuild>.instance == null)
				{
					Debug.LogWarning("BreakpointAction: base GUI not loaded, promotion " + promotionId + " not shown");
					return;
				}
				Singleton<GUIBuild>.instance.paymentPopups.ShowSpecialOfferWindow(promotion);
				return;
		}
		Debug.LogError("Unsupported breakpoint action: " + type);
	}
}
