/*
 * Keeps popup windows in a list whose last element is the one on screen, and lets at most one
 * pending show coroutine wait until the popup's target view can display it. Show places a popup by
 * priority, hiding the current top when the new one outranks it or ties with it, while AddToQueue
 * puts one at the bottom to be shown last. Hide removes a popup and, if it was on top, hides it
 * and starts showing the next one, or raises onLastPopupHide when the list is empty. Any menu
 * change from MenuController clears the whole queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PopupManager : PersistentSingleton<PopupManager>
{
	/// <summary>
	/// Index Count - 1 is the top, visible or about to be shown; lower entries wait and have not
	/// been shown.
	/// </summary>
	private List<GUIBasePopupWindow> popupsQueue;

	private bool hasShownNoWiFiConnectionPopupInThisSession;

	/// <summary>
	/// The one running show coroutine; stored so it can be stopped when the top popup changes.
	/// </summary>
	private IEnumerator silentShowPopupCoroutine;

	public event Action<GUIBasePopupWindow> onLastPopupHide;

	public event Action<GUIBasePopupWindow> onPopupHide;

	public bool IsQueueEmpty
	{
		get
		{
			return popupsQueue.Count == 0;
		}
	}

	/// <summary>
	/// Returns the last element of the list, the top popup; null when the list is empty.
	/// </summary>
	public GUIBasePopupWindow FirstInQueue
	{
		get
		{
			return (popupsQueue == null || popupsQueue.Count <= 0) ? null : popupsQueue[popupsQueue.Count - 1];
		}
	}

	public bool HasShownNoWiFiConnectionPopupInThisSession
	{
		get
		{
			return hasShownNoWiFiConnectionPopupInThisSession;
		}
		set
		{
			hasShownNoWiFiConnectionPopupInThisSession = value;
		}
	}

	/// <summary>
	/// Removing the handler before adding it keeps a repeated Awake from subscribing twice to the
	/// static event.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		popupsQueue = new List<GUIBasePopupWindow>();
		MenuController.onAnyMenuControllerMenuChanged -= OnAnyMenuControllerMenuChangedHandler;
		MenuController.onAnyMenuControllerMenuChanged += OnAnyMenuControllerMenuChangedHandler;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		MenuController.onAnyMenuControllerMenuChanged -= OnAnyMenuControllerMenuChangedHandler;
	}

	/// <summary>
	/// Scans from the top down for the first entry whose priority is not above the new one. If that
	/// is the top, the top is silently hidden and the new popup becomes the top and is shown, so an
	/// equal priority also replaces the top. Otherwise the new popup is inserted just above that
	/// entry and waits without being shown.
	/// </summary>
	public void Show(GUIBasePopupWindow popup, PopupPriority popupPriority = PopupPriority.Normal)
	{
		if (!IsQueueEmpty)
		{
			for (int index = popupsQueue.Count - 1; index >= 0; index--)
			{
				if (popupsQueue[index].Priority <= popupPriority)
				{
					if (index == popupsQueue.Count - 1)
					{
						SilentHidePopup(popupsQueue[popupsQueue.Count - 1]);
						popupsQueue.Add(popup);
						StartSilenShowCoroutine(popup);
					}
					else
					{
						popupsQueue.Insert(index + 1, popup);
					}
					break;
				}
			}
		}
		else
		{
			popupsQueue.Add(popup);
			StartSilenShowCoroutine(popup);
		}
	}

	/// <summary>
	/// A popup that is not queued is only hidden. A queued one below the top is just removed, since
	/// it was never shown.
	/// </summary>
	public void Hide(GUIBasePopupWindow popup)
	{
		if (!popupsQueue.Contains(popup))
		{
			SilentHidePopup(popup);
			return;
		}
		GUIBasePopupWindow gUIBasePopupWindow = popupsQueue.Last();
		popupsQueue.Remove(popup);
		if (gUIBasePopupWindow == popup)
		{
			StopSilentShowCoroutine();
			SilentHidePopup(popup);
			if (!IsQueueEmpty)
			{
				StartSilenShowCoroutine(popupsQueue[popupsQueue.Count - 1]);
			}
			else if (this.onLastPopupHide != null)
			{
				this.onLastPopupHide(popup);
			}
		}
	}

	/// <summary>
	/// Stops the pending show only when this popup is the top, so hiding some other popup leaves
	/// the top's show running.
	/// </summary>
	private void SilentHidePopup(GUIBasePopupWindow popup)
	{
		if (FirstInQueue == popup && silentShowPopupCoroutine != null)
		{
			StopSilentShowCoroutine();
		}
		popup.SilentHide();
		if (this.onPopupHide != null)
		{
			this.onPopupHide(popup);
		}
	}

	/// <summary>
	/// Index 0 is the bottom, so this popup is shown only after all others are gone; it starts
	/// showing at once only when it is the sole entry.
	/// </summary>
	public void AddToQueue(GUIBasePopupWindow popup)
	{
		popupsQueue.Insert(0, popup);
		if (popupsQueue.Count == 1)
		{
			StartSilenShowCoroutine(popupsQueue[0]);
		}
	}

	/// <summary>
	/// Removes the popup without hiding anything or starting the next one.
	/// </summary>
	public void OnPopupDestroyed(GUIBasePopupWindow popup)
	{
		popupsQueue.Remove(popup);
	}

	/// <summary>
	/// Only the top is hidden, because lower entries were never shown.
	/// </summary>
	public void ClearPopupsQueue()
	{
		if (!IsQueueEmpty)
		{
			SilentHidePopup(popupsQueue[popupsQueue.Count - 1]);
		}
		popupsQueue.Clear();
	}

	/// <summary>
	/// Takes the top before removing, so that a Payment popup on screen is hidden with Hide; the
	/// next remaining popup is not started here.
	/// </summary>
	public void RemoveAllPaymentPopups()
	{
		if (!IsQueueEmpty)
		{
			GUIBasePopupWindow gUIBasePopupWindow = popupsQueue.Last();
			popupsQueue.RemoveAll((GUIBasePopupWindow item) => item.popupType == PopupType.Payment);
			if (gUIBasePopupWindow.popupType == PopupType.Payment)
			{
				StopSilentShowCoroutine();
				gUIBasePopupWindow.Hide();
			}
		}
	}

	public void CloseReconnectingPopup()
	{
		if (!IsQueueEmpty)
		{
			if (FirstInQueue is GUICommonGenericPopup && ((GUICommonGenericPopup)FirstInQueue).CurrentPopupMessage.popupCase == PopupCase.Reconnecting)
			{
				FirstInQueue.Hide();
			}
			popupsQueue.RemoveAll((GUIBasePopupWindow popup) => popup is GUICommonGenericPopup && ((GUICommonGenericPopup)popup).CurrentPopupMessage.popupCase == PopupCase.Reconnecting);
		}
	}

	/// <summary>
	/// Compares exact runtime types, so a subclass of popupWindowType does not count.
	/// </summary>
	public bool IsInQueue(Type popupWindowType)
	{
		return popupsQueue != null && popupsQueue.Count > 0 && popupsQueue.FirstOrDefault((GUIBasePopupWindow popup) => popup.GetType() == popupWindowType);
	}

	private void OnAnyMenuControllerMenuChangedHandler(int previousMenu, int newMenu)
	{
		ClearPopupsQueue();
	}

	/// <summary>
	/// Each target view has its own condition, such as no visible splash for GUICommon or no chest
	/// showing or waiting to open for GUIBuild; an unhandled target view is never shown.
	/// </summary>
	private bool CanPopupBeShown(GUIBasePopupWindow popup)
	{
		if (popup.PopupTargetView == PopupTargetView.GUICommon && PersistentSingleton<GUICommon>.instance != null && !PersistentSingleton<GUICommon>.instance.splashesController.IsAnySplashVisible)
		{
			return true;
		}
		if (popup.PopupTargetView == PopupTargetView.GUIBuild && Singleton<GUIBuild>.instance != null && !DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.IsVisibleOrWaitngToOpenChest)
		{
			return true;
		}
		if (popup.PopupTargetView == PopupTargetView.GUIGameplay && Singleton<GUIGameplay>.instance != null)
		{
			return true;
		}
		if (popup.PopupTargetView == PopupTargetView.ChestView && DestroyableSingleton<ChestAndHeroHall>.instance.chestGroup.IsVisible)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Re-checks once per frame until the target view allows the popup.
	/// </summary>
	private IEnumerator SilentShowCoroutine(GUIBasePopupWindow popup)
	{
		while (!CanPopupBeShown(popup))
		{
			yield return null;
		}
		popup.SilentShow();
	}

	/// <summary>
	/// Stopping first keeps a single pending show, so an earlier top that never appeared does not
	/// appear later.
	/// </summary>
	private void StartSilenShowCoroutine(GUIBasePopupWindow popup)
	{
		StopSilentShowCoroutine();
		StartCoroutine(silentShowPopupCoroutine = SilentShowCoroutine(popup));
	}

	private void StopSilentShowCoroutine()
	{
		if (silentShowPopupCoroutine != null)
		{
			StopCoroutine(silentShowPopupCoroutine);
			silentShowPopupCoroutine = null;
		}
	}
}
