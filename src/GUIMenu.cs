using UnityEngine;

/// <summary>
/// Root of the menu GUI scene: holds the scene's camera and its tap-text prompt for the screens
/// that live there (hero model preview...).
/// </summary>
public class GUIMenu : Singleton<GUIMenu>
{
	public Camera mainCamera;

	public TapTextContext tapTextContext;
}
