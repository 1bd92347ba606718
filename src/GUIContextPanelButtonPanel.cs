using TMPro;
using UIPro;
using UnityEngine;

/// <summary>
/// The view of one context panel button: its label, its colour (a background sprite per
/// ButtonColorType) and whether it can be clicked; hidden buttons are switched off. A click runs
/// the button's action and tells the panel.
/// </summary>
public class GUIContextPanelButtonPanel : ProListElement
{
	public TextMeshProUGUI label;
	public ProButton button;
	public ProImage background;

	/// <summary>
	/// Background sprites indexed by ButtonColorType.
	/// </summary>
	public Sprite[] colorSprites;

	private GUIContextPanel panel;
	private GUIContextPanelButton contextPanelButton;

	public override void Init(GUIViewModel parent)
	{
		base.Init(parent);
		panel = (GUIContextPanel)parent;
	}

	/// <summary>
	/// dataModel must be a GUIContextPanelButton; the button shows it at once (the panel builds
	/// its buttons right before it opens).
	/// </summary>
	public override void Prepare(GUIDataModel dataModel)
	{
		base.Prepare(dataModel);
		contextPanelButton = (GUIContextPanelButton)dataModel;
		UpdateView();
	}

	public override void UpdateView()
	{
		base.UpdateView();

		if (contextPanelButton == null)
		{
			return;
		}

		if (label != null)
		{
			label.text = contextPanelButton.Text;
		}
		if (button != null)
		{
			button.interactable = contextPanelButton.IsInteractable;
		}
		int colorIndex = (int)contextPanelButton.ColorType;
		if (background != null && colorSprites != null && colorIndex < colorSprites.Length && colorSprites[colorIndex] != null)
		{
			background.sprite = colorSprites[colorIndex];
		}

		gameObject.SetActive(contextPanelButton.IsVisible);
	}

	public override void Dispose()
	{
		base.Dispose();
		contextPanelButton = null;
	}

	public void OnClick()
	{
		if (contextPanelButton == null || !contextPanelButton.IsInteractable)
		{
			return;
		}

		if (contextPanelButton.OnClick != null)
		{
			contextPanelButton.OnClick();
		}
		if (panel != null)
		{
			panel.OnAnyButtonClick(contextPanelButton);
		}
	}
}
