using System.Collections.Generic;

/// <summary>
/// A set of context panel buttons for one kind of entry (GUIContextPanelPresetType). Presets are
/// made once (GUIContextPanelPresetsSet) and reused: the entry's data is set on the preset, then
/// Prepare adjusts the buttons to it before the panel shows them.
/// </summary>
public abstract class GUIContextPanelPresetBase
{
	public readonly List<GUIContextPanelButton> buttons;

	private readonly GUIContextPanelPresetType presetType;

	protected GUIContextPanelPresetBase(GUIContextPanelPresetType presetType, List<GUIContextPanelButton> buttons = null)
	{
		this.presetType = presetType;
		this.buttons = buttons ?? new List<GUIContextPanelButton>();
	}

	public GUIContextPanelPresetType PresetType
	{
		get { return presetType; }
	}

	/// <summary>
	/// Called by the panel before it builds its buttons.
	/// </summary>
	public virtual void Prepare()
	{
	}
}
