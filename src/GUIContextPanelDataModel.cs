using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// What a context panel opens with: the prepared preset, and where the tap was, in canvas units
/// (the panel is placed there and kept inside the canvas).
/// </summary>
public class GUIContextPanelDataModel : GUIDataModel
{
	private readonly GUIContextPanelPresetBase panelPreset;
	private readonly Vector2 panelPosition;

	private GUIContextPanelDataModel(GUIContextPanelPresetBase panelPreset, Vector2 panelPosition)
	{
		this.panelPreset = panelPreset;
		this.panelPosition = panelPosition;
	}

	public GUIContextPanelPresetBase PanelPreset
	{
		get { return panelPreset; }
	}

	public Vector2 PanelPosition
	{
		get { return panelPosition; }
	}

	/// <summary>
	/// Places the panel where the pointer tapped.
	/// </summary>
	public static GUIContextPanelDataModel Create(GUIContextPanelPresetBase panelPreset, PointerEventData pointerEventData)
	{
		return new GUIContextPanelDataModel(panelPreset, UIPro.InteractableElement.ProperPosition(pointerEventData.position));
	}
}
