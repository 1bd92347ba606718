using Core;
using Core.Enums;
using UnityEngine;

/// <summary>
/// Something placed on the base's MapGrid that the player can select and edit (a building's build
/// view, a growable, a decoration). It fills grid cells as their IMapGridField. Tapping it starts
/// editing; tapping again confirms (StopEditing) and cancelling puts it back (CancelEditing).
/// Editing one element stops the edit of the one edited before.
/// </summary>
public abstract class MapGridElement : MonoBehaviour, IMapGridField
{
	protected BoxCollider boxCollider;

	public Transform Trans { get; private set; }

	public Vector3 Position
	{
		get { return Trans.position; }
	}

	public abstract Vector2Int MapGridPosition { get; }

	public abstract MapGridFieldType GridFieldType { get; }

	public abstract bool IsEditing { get; }

	/// <summary>
	/// Whether a tap may start or end its editing now.
	/// </summary>
	public virtual bool CanToggleEdit
	{
		get { return true; }
	}

	protected virtual void Awake()
	{
		Trans = transform;
	}

	/// <summary>
	/// Makes this the element being edited. Refused (false) when it is already being edited.
	/// </summary>
	public virtual bool StartEditing(bool fromStash = false)
	{
		if (IsEditing)
		{
			return false;
		}

		BuildManager buildManager = DestroyableSingleton<BuildManager>.instance;
		MapGridElement edited = buildManager.CurrentEditedMapGridElement;
		if (edited != null && edited != this)
		{
			edited.StopEditing();
		}
		buildManager.CurrentEditedMapGridElement = this;
		return true;
	}

	/// <summary>
	/// Confirms the edit. Refused (false) when it is not being edited.
	/// </summary>
	public virtual bool StopEditing(bool noInputMode = false)
	{
		return EndEditing();
	}

	/// <summary>
	/// Gives the edit up. Refused (false) when it is not being edited.
	/// </summary>
	public virtual bool CancelEditing(bool noInputMode = false)
	{
		return EndEditing();
	}

	/// <summary>
	/// A tap that hit this element: it confirms an edit in progress (the tap is then used, as
	/// BuildManager uses one that ends the edit elsewhere, so the chests behind the element don't
	/// take it too), else it starts editing when the tap hit one of the element's own colliders.
	/// </summary>
	public void OnPointerUp(int pointerId, Vector2 screenPos, RaycastHit hit)
	{
		if (PointerController.IsMainPointerUpUsed || !CanToggleEdit)
		{
			return;
		}

		if (StopEditing(false))
		{
			PointerController.UseMainPointerUpEvent();
			return;
		}

		if (CheckColliderForRayHit(hit))
		{
			StartEditing(false);
		}
	}

	/// <summary>
	/// Whether the ray hit one of the colliders that select this element.
	/// </summary>
	protected virtual bool CheckColliderForRayHit(RaycastHit hit)
	{
		if (hit.collider == null)
		{
			return false;
		}
		if (boxCollider != null && hit.collider.Equals(boxCollider))
		{
			return true;
		}
		return hit.collider.GetComponentInParent<MapGridElement>() == this;
	}

	private bool EndEditing()
	{
		if (!IsEditing)
		{
			return false;
		}

		BuildManager buildManager = DestroyableSingleton<BuildManager>.instance;
		if (buildManager != null && buildManager.CurrentEditedMapGridElement == this)
		{
			buildManager.CurrentEditedMapGridElement = null;
		}
		return true;
	}
}
