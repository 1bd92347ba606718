using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The back key (Escape / Android back): runs the one action registered for the screen that is on
/// top. Also holds the input blocks: Esc blocked (tutorials), GUI blocked (no GUI raycasts) and
/// total block (no GUI, no pointers, no Esc).
/// </summary>
public class InputManager : PersistentSingleton<InputManager>
{
	private Action escAction;
	private bool isGUIBlocked;
	private bool isTotalBlock;
	// EventSystem.current names only an enabled event system: the one a block disabled is kept to enable again.
	private EventSystem blockedEventSystem;

	public bool IsEscButtonBlocked { get; set; }

	public bool IsGUIBlocked
	{
		get { return isGUIBlocked; }
		set
		{
			isGUIBlocked = value;
			ApplyGUIBlock();
		}
	}

	public bool IsTotalBlock
	{
		get { return isTotalBlock; }
		set
		{
			isTotalBlock = value;
			ApplyGUIBlock();
		}
	}

	/// <summary>
	/// The action replaces the one registered before; null leaves Esc without an action.
	/// </summary>
	public void RegisterEscAction(Action action)
	{
		escAction = action;
	}

	private void Update()
	{
		if (!Input.GetKeyDown(KeyCode.Escape))
		{
			return;
		}

		if (IsEscButtonBlocked || isTotalBlock || escAction == null)
		{
			return;
		}

		escAction();
	}

	/// <summary>
	/// The GUI takes no input while either block is on.
	/// </summary>
	private void ApplyGUIBlock()
	{
		EventSystem eventSystem = EventSystem.current != null ? EventSystem.current : blockedEventSystem;
		if (eventSystem != null)
		{
			eventSystem.enabled = !(isGUIBlocked || isTotalBlock);
			blockedEventSystem = eventSystem.enabled ? null : eventSystem;
		}
	}
}
