using System;

/// <summary>
/// One button of a context panel preset: its text, colour, click action and id within the preset
/// (ButtonName, the preset's own enum as int). Prepare of the preset decides, each time the panel
/// opens, whether it is visible and whether it can be clicked.
/// </summary>
public class GUIContextPanelButton : GUIDataModel
{
	private readonly string text;
	private readonly ButtonColorType colorType;
	private readonly int buttonName;

	public GUIContextPanelButton(string text, ButtonColorType colorType, Action onClick, int buttonName)
	{
		this.text = text;
		this.colorType = colorType;
		this.buttonName = buttonName;
		OnClick = onClick;
		IsVisible = true;
		IsInteractable = true;
	}

	public string Text
	{
		get { return text; }
	}

	public ButtonColorType ColorType
	{
		get { return colorType; }
	}

	public int ButtonName
	{
		get { return buttonName; }
	}

	public Action OnClick { get; set; }

	public bool IsVisible { get; set; }

	public bool IsInteractable { get; set; }
}
