/*
 * Trap subtype that adds nothing beyond the Trap base class.
 */
using UnityEngine;
using Core.Enums;
using Core.InitData;
using Core.Settings;
using Core.InGameModels.Statistics;

namespace Core.InGameModels
{
	public class DecoyTrap : Trap
	{
		public DecoyTrap()
				: base()
		{

		}

	}
}
