/*
 * Empty view model subclass; its behaviour comes from GUIViewModel.
 */
using UnityEngine;

public class GUIBuildHUD : GUIViewModel
{
	public GUIBuildHUD()
	{
	}
}
