/*
 * Exposes a bindable Connecting flag that raises a change notification only when its value
 * actually changes. On Start it launches a connection-check coroutine, which waits one second on a
 * cached WaitForSeconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Foundation.Databinding;
using GameSparks.Core;
using System.Collections.Generic;

public class ConnectingPupup : ObservableBehaviour
{
	private bool _connecting;
	private int connectionErrors;
	private const int maxConnectionErrors = 1;
	/// <summary>
	/// Cached so each wait reuses one instance instead of allocating a new one.
	/// </summary>
	private readonly WaitForSeconds wait = new WaitForSeconds(1f);

	public bool Connecting
	{
		get { return this._connecting; }
		set
		{
			if (this._connecting != value)
			{
				this._connecting = value;
				NotifyProperty("Connecting", value);
			}
		}
	}

	void Start()
	{
		StartCoroutine(CheckConnection());
	}

	IEnumerator CheckConnection()
	{
		yield return wait;
	}
}
