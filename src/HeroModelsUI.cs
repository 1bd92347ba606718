using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The hero models of the hero preview, one child object per hero named after its card. One model
/// is shown at a time; dragging over it turns it around.
/// </summary>
public class HeroModelsUI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	/// <summary>
	/// Degrees the model turns per pixel dragged.
	/// </summary>
	public float rotationSpeed = 0.5f;

	private Transform shownModel;

	/// <summary>
	/// True while the player drags the model.
	/// </summary>
	public bool IsOnDrag { get; private set; }

	/// <summary>
	/// Shows the model named after the card and hides the others.
	/// </summary>
	public void ShowModel(string cardName)
	{
		shownModel = null;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform model = transform.GetChild(i);
			bool isShown = model.name == cardName;
			model.gameObject.SetActive(isShown);
			if (isShown)
			{
				shownModel = model;
			}
		}
		if (shownModel == null)
		{
			Debug.LogWarning("HeroModelsUI: no model for " + cardName);
		}
	}

	public void HideModel()
	{
		if (shownModel != null)
		{
			shownModel.gameObject.SetActive(false);
			shownModel = null;
		}
		IsOnDrag = false;
	}

	/// <summary>
	/// Shows or hides every model at once.
	/// </summary>
	public void ShowAll(bool isVisible)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(isVisible);
		}
		if (!isVisible)
		{
			shownModel = null;
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		IsOnDrag = shownModel != null;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (IsOnDrag && shownModel != null)
		{
			shownModel.Rotate(0f, -eventData.delta.x * rotationSpeed, 0f, Space.World);
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		IsOnDrag = false;
	}
}
