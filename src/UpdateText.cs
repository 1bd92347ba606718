using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Conteo nemerico progresivo del texto que contiene este componente.
/// </summary>
public class UpdateText : UpdateBase {
	public float From;
	public float To;
	public string Prefix = string.Empty;
		
	private Text text;

	private float CurrentVal {
		get {
			return _currentVal;
		}
		set {
			_currentVal = value;
			// The value is floored, so the count shows 99 until it reaches 100.
			text.text = Prefix + TextFormat.Number(Math.Floor(_currentVal));
		}
	}
	private float _currentVal;
	
	public override void DoUpdate() {
		// Each call starts its own coroutine; calling again before the first one ends makes two
		// counters run at once.
		StartCoroutine(UpdateTextCoroutine());
	}

	protected override void Start() {
		text = GetComponent<Text>();
		CurrentVal = From;

		if (UpdateManager) {
			UpdateManager.AddToUpdateList(this);
		}
	}

	private IEnumerator UpdateTextCoroutine () {
		if (!text) {
			text = GetComponent<Text>();
		}
		if (!text) {
			yield break;
		}

		CurrentVal = From;
		
		float timer = UpdateTime;
		while (timer > 0) {
			yield return null;
			// Real-time step, unaffected by slow-down; with a timeScale of 0 the unscaled delta is
			// used instead.
			var tick = Time.timeScale > 0 ? Time.deltaTime / Time.timeScale : Time.unscaledDeltaTime;
			timer -=  tick;
			CurrentVal += -(From - To) * (tick / UpdateTime);
		}
		CurrentVal = To;
	}
}
