using UnityEngine;

/// <summary>
/// Put on a hero skin: the animator controller the hero uses in the lobby (hero selection), in
/// place of its battle controller.
/// </summary>
public class LobbyAnimatorContainer : MonoBehaviour
{
	public RuntimeAnimatorController controller;
}
