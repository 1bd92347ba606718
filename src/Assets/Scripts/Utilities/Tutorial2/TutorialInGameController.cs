using UnityEngine;

namespace Assets.Scripts.Utilities.Tutorial2
{
	// component that controls ui and in world stuff related to in game
	internal class TutorialInGameController
	{
	}
}
