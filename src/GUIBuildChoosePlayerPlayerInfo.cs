/*
 * Backs one opponent card in a stacked list: it copies a MatchmakingData into bound fields, splits
 * the opponent's buildings into two text columns, and tints the card by its position in the stack.
 * ObjectOrder picks one of four shades, white for First down to the darkest for Last, and only the
 * First card has its attack button enabled. ChangeObjectOrder animates the tint from the old shade
 * to the new one through the CRGColorChange coroutine, which it keeps so a later reorder can stop
 * it first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Foundation.Databinding;
using Facebook.Unity;
using TMPro;
using UnityEngine;

public class GUIBuildChoosePlayerPlayerInfo : ObservableObject {
	
	/// <summary>
	/// The values are used directly as indexes into crgColors, which has one shade for each of the
	/// four values.
	/// </summary>
	public enum ObjectOrder {
		First = 0,
		Second = 1,
		Third = 2,
		Last = 3
	}

	private Color canvasRendererGroupColor = new Color(1f, 1f, 1f, 1f);
	public Color CanvasRendererGroupColor {
		get { return canvasRendererGroupColor; }
		set {
			canvasRendererGroupColor = value;
			NotifyProperty("CanvasRendererGroupColor", CanvasRendererGroupColor);
		}
	}

	private Color[] crgColors = new Color[] {new Color(1f, 1f, 1f, 1f), 
		new Color(0.79f,0.79f,0.79f,1), new Color(0.57f,0.57f,0.57f,1), new Color(0.35f,0.35f,0.35f,1)};

	private bool attackButtonEnabled;
	public bool AttackButtonEnabled {
		get { return attackButtonEnabled; }
		set {
			attackButtonEnabled = value;
			NotifyProperty("AttackButtonEnabled", AttackButtonEnabled);
		}
	}

	private string name;
	public string Name {
		get { return name; }
		set {
			name = value;
			NotifyProperty("Name", Name);
		}
	}

	private int level;
	public int Level {
		get { return level; }
		set {
			level = value;
			NotifyProperty("Level", Level);
		}
	}

	private int trophies;
	public int Trophies {
		get { return trophies; }
		set {
			trophies = value;
			NotifyProperty("Trophies", Trophies);
		}
	}

	private string clanName;
	public string ClanName {
		get { return clanName; }
		set {
			clanName = value;
			NotifyProperty("ClanName", ClanName);
		}
	}

	private int attacskWon;
	public int AttacksWon {
		get { return attacskWon; }
		set {
			attacskWon = value;
			NotifyProperty("AttacksWon", AttacksWon);
		}
	}

	private int defenseskWon;
	public int DefensesWon {
		get { return defenseskWon; }
		set {
			defenseskWon = value;
			NotifyProperty("DefensesWon", DefensesWon);
		}
	}

	private string buildingNames1;
	public string BuildingNames1 {
		get { return buildingNames1; }
		set {
			buildingNames1 = value;
			NotifyProperty("BuildingNames1", BuildingNames1);
		}
	}

	private string buildingNames2;
	public string BuildingNames2 {
		get { return buildingNames2; }
		set {
			buildingNames2 = value;
			NotifyProperty("BuildingNames2", BuildingNames2);
		}
	}

	private int goldReward;
	public int GoldReward {
		get { return goldReward; }
		set {
			goldReward = value;
			NotifyProperty("GoldReward", GoldReward);
		}
	}

	private int expReward;
	public int ExpReward {
		get { return expReward; }
		set {
			expReward = value;
			NotifyProperty("ExpReward", ExpReward);
		}
	}

	
	private MatchmakingData matchmakingData;
	private ObjectOrder currentObjectOrder;
	private SlotMachineList dataList;
	
	#region Constructors

	/// <summary>
	/// Applies the shade for the starting order at once, without animation.
	/// </summary>
	public GUIBuildChoosePlayerPlayerInfo(ObjectOrder objectOrder, SlotMachineList newDataList) {
		dataList = newDataList;
		currentObjectOrder = objectOrder;

		CanvasRendererGroupColor = ObjectOrderToColor(currentObjectOrder);
	}

	/// <summary>
	/// Orders of 4 or more become Last, so 6 gives Last and 2 gives Third.
	/// </summary>
	public GUIBuildChoosePlayerPlayerInfo(int objectOrder, SlotMachineList newDataList) : this(objectOrder < 4 ? (ObjectOrder)objectOrder : ObjectOrder.Last, newDataList) { }
	#endregion

	/// <summary>
	/// The clan falls back to "(No clan)". Buildings with no init data or in the Base category are
	/// skipped, and counter counts only kept ones, so six kept buildings put four in the first
	/// column and two in the second. An empty first column reads "(No buildings)".
	/// </summary>
	public void UpdateWithNewMatchmakingData(MatchmakingData mmData) {
		matchmakingData = mmData;
		
		Name = matchmakingData.Name;
		Level = matchmakingData.Level;
		Trophies = matchmakingData.Trophies;
		ClanName = matchmakingData.Clan.IsNotNullOrEmpty() ? matchmakingData.Clan : "(No clan)";
		AttacksWon = matchmakingData.WinsAttacks;
		DefensesWon = matchmakingData.WinsDefences;
		ExpReward = matchmakingData.RewardExp;
		GoldReward = matchmakingData.RewardGold;
		
		string buildingList1 = string.Empty;
		string buildingList2 = string.Empty;
		int counter = 0;
		foreach (KeyValuePair<String, Int32> pair in matchmakingData.BuildingsCounts) {
			var initData = PersistentSingleton<Core.InitData.InitDataManager>.instance.GetUnitData(pair.Key, true);
			if (initData == null || initData.entityCategories.Contains(Core.Enums.EntityCategory.Base)) continue;
			if (counter < 4) buildingList1 += pair.Value + "x " + initData.entityName + "\n";
			else buildingList2 += pair.Value + "x " + initData.entityName + "\n";
			counter++;
		}
		BuildingNames1 = buildingList1.IsNotNullOrEmpty() ? buildingList1 : "(No buildings)";
		BuildingNames2 = buildingList2;

		AttackButtonEnabled = currentObjectOrder == ObjectOrder.First;
	}

	/// <summary>
	/// Same orders do nothing. Once the coroutine field is set it is never cleared, so every later
	/// change stops it and snaps to the current shade before the new animation starts from
	/// objectOrderFrom's shade.
	/// </summary>
	public void ChangeObjectOrder(ObjectOrder objectOrderFrom, ObjectOrder objectOrderTo, float animationTime = 0.2f) {
		if (objectOrderFrom != objectOrderTo) {
			if (CRGColorChangeCoroutine != null) {
				StopCoroutine(CRGColorChangeCoroutine);
				CanvasRendererGroupColor = ObjectOrderToColor(currentObjectOrder);
			}
			currentObjectOrder = objectOrderTo;
			CRGColorChangeCoroutine = CRGColorChange(ObjectOrderToColor(objectOrderFrom), ObjectOrderToColor(objectOrderTo), animationTime);
			StartCoroutine(CRGColorChangeCoroutine);

			AttackButtonEnabled = objectOrderTo == ObjectOrder.First;
		}
	}

	#region OnClick

	public void AttackOnClick() {
		
	}

	#endregion

	private IEnumerator CRGColorChangeCoroutine;
	
	/// <summary>
	/// The timer counts down, so with 0.2 s and 0.05 s elapsed the blend is 0.25. Clamping to 0
	/// makes one last pass set exactly the target colour.
	/// </summary>
	private IEnumerator CRGColorChange(Color from, Color to, float animationTime) {
		float timer = animationTime;
		while (timer >= 0f) {
			CanvasRendererGroupColor = Color.Lerp (from, to, 1f - (timer / animationTime));
			if (timer <= 0f) break;

			yield return null;

			timer -= Time.deltaTime;
			if (timer < 0)
				timer = 0;
		}
	}

	/// <summary>
	/// The enum value is the index, so Third gives crgColors[2].
	/// </summary>
	private Color ObjectOrderToColor(ObjectOrder oo) {
		return crgColors[(int)oo];
	}

}
