/*
 * A tab view model whose Type reports its inspector-set ranking tab type as an int.
 */
using System;
using UnityEngine;
using Core.Enums;

public class RankingTabViewModel : TabViewModel
{
	public RankingMenuTabType tabType;

	public override int Type {
		get {
			return (int)tabType;
		}
	}
}
