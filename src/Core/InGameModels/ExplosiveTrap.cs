/*
 * Trap subtype with no behaviour of its own beyond the Trap base class.
 */
using Core.Enums;
using Core.InitData;
using Core.InGameModels.Statistics;
using Core.Settings;
using UnityEngine;

namespace Core.InGameModels
{
	public class ExplosiveTrap : Trap
	{
		public ExplosiveTrap()
				: base()
		{

		}
	}
}
