using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns touches (or the mouse, as pointer 0) into pointer events for the game world. The first
/// pointer pressed while none is down is the main pointer: it raises down, hold (each frame while
/// pressed), drag start / move / stop (once it moved farther than dragThreshold) and up. Two
/// pointers down make a pinch. Each pointer records the GUI objects under it, so listeners can
/// ignore presses that began on the GUI.
/// </summary>
public class PointerController : Singleton<PointerController>
{
	public delegate void PointerEvent(int pointerId, Vector2 screenPos);

	public delegate void PinchEvent(int pointerId01, Vector2 screenPos01, int pointerId02, Vector2 screenPos02);

	/// <summary>
	/// State of one pressed pointer.
	/// </summary>
	public class Pointer
	{
		public int id;
		public Vector2 startPos;
		public Vector2 currentPos;
		public Vector2 previousPos;
		public float startTime;
		public bool isMain;
		public bool isDragging;
		public bool isOverGUIOnPhaseBegin;
		public bool isOverGUIBeforePhaseEnd;
		/// <summary>
		/// GUI objects under the pointer, topmost first: where it was pressed, then where it was
		/// released.
		/// </summary>
		public List<RaycastResult> guiObjectsHit;
	}

	public const int MaxPointers = 10;

	/// <summary>
	/// Distance in pixels the main pointer must move before a drag starts.
	/// </summary>
	public float dragThreshold = 10f;

	/// <summary>
	/// Pressed pointers by id; null where no pointer is down.
	/// </summary>
	[NonSerialized]
	public Pointer[] currentPointers = new Pointer[MaxPointers];

	public event PointerEvent eventPointerDown;
	public event PointerEvent eventMainPointerDown;
	public event PointerEvent eventMainPointerHold;
	public event PointerEvent eventMainPointerUp;
	public event PointerEvent eventMainPointerDragStart;
	public event PointerEvent eventMainPointerDragMove;
	public event PointerEvent eventMainPointerDragStop;
	public event PinchEvent eventPointerPinchStart;
	public event PinchEvent eventPointerPinchMove;
	public event Action eventPointerPinchStop;

	private static bool isMainPointerUpUsed;

	private int mainPointerId = -1;
	private bool isPinching;
	private int pinchPointerId01 = -1;
	private int pinchPointerId02 = -1;

	private readonly List<int> pressedIds = new List<int>();
	private readonly Dictionary<int, Vector2> pressedPositions = new Dictionary<int, Vector2>();

	/// <summary>
	/// True once a listener has taken the current release of the main pointer; the others then
	/// ignore it. Cleared for every new press and release.
	/// </summary>
	public static bool IsMainPointerUpUsed
	{
		get { return isMainPointerUpUsed; }
	}

	public static void UseMainPointerUpEvent()
	{
		isMainPointerUpUsed = true;
	}

	public EventSystem EventSystem
	{
		get { return EventSystem.current; }
	}

	public bool IsMainPointerHolding
	{
		get { return mainPointerId >= 0 && currentPointers[mainPointerId] != null; }
	}

	private void Update()
	{
		ReadInput();

		bool blocked = PersistentSingleton<InputManager>.instance != null && PersistentSingleton<InputManager>.instance.IsTotalBlock;

		// Releases first (and everything when input is blocked), so a finger lifted and another
		// pressed in one frame do not count as two pointers down.
		for (int id = 0; id < MaxPointers; id++)
		{
			if (currentPointers[id] != null && (blocked || !pressedPositions.ContainsKey(id)))
			{
				Vector2 position;
				if (!pressedPositions.TryGetValue(id, out position))
				{
					position = currentPointers[id].currentPos;
				}
				Release(id, position);
			}
		}

		if (blocked)
		{
			return;
		}

		foreach (int id in pressedIds)
		{
			Vector2 position = pressedPositions[id];
			if (currentPointers[id] == null)
			{
				Press(id, position);
			}
			else
			{
				Move(id, position);
			}
		}

		UpdatePinch();
	}

	/// <summary>
	/// Collects the pointers pressed this frame: the touches, or the left mouse button as pointer 0.
	/// </summary>
	private void ReadInput()
	{
		pressedIds.Clear();
		pressedPositions.Clear();

		int touchCount = Input.touchCount;
		if (touchCount > 0)
		{
			for (int i = 0; i < touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				if (touch.fingerId < 0 || touch.fingerId >= MaxPointers)
				{
					continue;
				}
				if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					continue;
				}
				pressedIds.Add(touch.fingerId);
				pressedPositions[touch.fingerId] = touch.position;
			}
		}
		else if (Input.GetMouseButton(0))
		{
			Vector3 mousePosition = Input.mousePosition;
			pressedIds.Add(0);
			pressedPositions[0] = new Vector2(mousePosition.x, mousePosition.y);
		}
	}

	private void Press(int id, Vector2 position)
	{
		var pointer = new Pointer
		{
			id = id,
			startPos = position,
			currentPos = position,
			previousPos = position,
			startTime = Time.time,
			guiObjectsHit = RaycastGUI(position)
		};
		pointer.isOverGUIOnPhaseBegin = pointer.guiObjectsHit.Count > 0;
		currentPointers[id] = pointer;

		if (eventPointerDown != null)
		{
			eventPointerDown(id, position);
		}

		if (mainPointerId < 0)
		{
			mainPointerId = id;
			pointer.isMain = true;
			isMainPointerUpUsed = false;

			if (eventMainPointerDown != null)
			{
				eventMainPointerDown(id, position);
			}
		}
	}

	private void Move(int id, Vector2 position)
	{
		Pointer pointer = currentPointers[id];
		pointer.previousPos = pointer.currentPos;
		pointer.currentPos = position;

		if (!pointer.isMain)
		{
			return;
		}

		// A pinch takes over from dragging.
		if (!pointer.isDragging && !isPinching && (position - pointer.startPos).magnitude > dragThreshold)
		{
			pointer.isDragging = true;
			if (eventMainPointerDragStart != null)
			{
				eventMainPointerDragStart(id, position);
			}
		}
		else if (pointer.isDragging && position != pointer.previousPos)
		{
			if (eventMainPointerDragMove != null)
			{
				eventMainPointerDragMove(id, position);
			}
		}

		if (eventMainPointerHold != null && currentPointers[id] != null)
		{
			eventMainPointerHold(id, position);
		}
	}

	private void Release(int id, Vector2 position)
	{
		Pointer pointer = currentPointers[id];
		pointer.previousPos = pointer.currentPos;
		pointer.currentPos = position;
		pointer.guiObjectsHit = RaycastGUI(position);
		pointer.isOverGUIBeforePhaseEnd = pointer.guiObjectsHit.Count > 0;

		if (isPinching && (id == pinchPointerId01 || id == pinchPointerId02))
		{
			StopPinch();
		}

		if (pointer.isMain)
		{
			if (pointer.isDragging)
			{
				pointer.isDragging = false;
				if (eventMainPointerDragStop != null)
				{
					eventMainPointerDragStop(id, position);
				}
			}

			isMainPointerUpUsed = false;
			if (eventMainPointerUp != null)
			{
				eventMainPointerUp(id, position);
			}
			mainPointerId = -1;
		}

		// Listeners of the release still read the pointer, so it goes last.
		currentPointers[id] = null;
	}

	private void UpdatePinch()
	{
		if (!isPinching)
		{
			int first = -1;
			int second = -1;
			for (int id = 0; id < MaxPointers; id++)
			{
				if (currentPointers[id] == null)
				{
					continue;
				}
				if (first < 0)
				{
					first = id;
				}
				else
				{
					second = id;
					break;
				}
			}

			if (second < 0)
			{
				return;
			}

			// The main pointer stops dragging when a second finger comes down.
			Pointer main = mainPointerId >= 0 ? currentPointers[mainPointerId] : null;
			if (main != null && main.isDragging)
			{
				main.isDragging = false;
				if (eventMainPointerDragStop != null)
				{
					eventMainPointerDragStop(main.id, main.currentPos);
				}
			}

			isPinching = true;
			pinchPointerId01 = first;
			pinchPointerId02 = second;
			if (eventPointerPinchStart != null)
			{
				eventPointerPinchStart(first, currentPointers[first].currentPos, second, currentPointers[second].currentPos);
			}
			return;
		}

		Pointer pointer01 = currentPointers[pinchPointerId01];
		Pointer pointer02 = currentPointers[pinchPointerId02];
		if (pointer01.currentPos != pointer01.previousPos || pointer02.currentPos != pointer02.previousPos)
		{
			if (eventPointerPinchMove != null)
			{
				eventPointerPinchMove(pinchPointerId01, pointer01.currentPos, pinchPointerId02, pointer02.currentPos);
			}
		}
	}

	private void StopPinch()
	{
		isPinching = false;
		pinchPointerId01 = -1;
		pinchPointerId02 = -1;
		if (eventPointerPinchStop != null)
		{
			eventPointerPinchStop();
		}
	}

	private List<RaycastResult> RaycastGUI(Vector2 position)
	{
		var results = new List<RaycastResult>();
		EventSystem eventSystem = EventSystem.current;
		if (eventSystem != null && eventSystem.isActiveAndEnabled)
		{
			var eventData = new PointerEventData(eventSystem);
			eventData.position = position;
			eventSystem.RaycastAll(eventData, results);
		}
		return results;
	}
}
