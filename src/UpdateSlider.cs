/*
 * Animates a Slider from From to To over UpdateTime seconds once DoUpdate is called. It can also
 * show the value as "current / Max" text and play a fill particle effect. Start sets the initial
 * value and registers with the UpdateManager, if one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateSlider : UpdateBase {
	public float From;
	public float To;
	public float Min;
	public float Max;
	public bool  ShowText;
	public Text  Text;
	public string Separator = " / ";
	public string MaxTextColor = string.Empty;
	public ParticleSystem FillingEffect;

	private Slider slider;
	private float updateTimer;
	
	private float CurrentVal {
		get {
			return _currentVal;
		}
		set {
			_currentVal = value;
			// Clamps the value into [Min, Max] before setting the slider, whose value is a
			// fraction of Max: with Max 200 and a value of 50, slider.value is 0.25.
			_currentVal = _currentVal < Min ? Min : _currentVal > Max ? Max : _currentVal;
			slider.value = _currentVal / Max;
			if (ShowText) {
				CurrentValText = TextFormat.Number(((int)_currentVal));
			}
		}
	}
	private float _currentVal;

	private string CurrentValText {
		get {
			return _currentValText;
		}
		set {
			_currentValText = value;
			// When MaxTextColor is set, the max part is wrapped in a rich-text color tag.
			if (MaxTextColor != string.Empty) {
				_currentValText = string.Format("{0}{1}<color={2}>{3}</color>", _currentValText, Separator, MaxTextColor, TextFormat.Number(Max));
			} else {
				_currentValText += Separator + TextFormat.Number(Max);
			}
			Text.text = _currentValText;
		}
	}
	private string _currentValText;

	public override void DoUpdate() {
		doUpdate = true;
		if (!slider) {
			slider = GetComponent<Slider>();
		}
		CurrentVal = From;
		updateTimer = UpdateTime;

		if (FillingEffect) {
			FillingEffect.Play ();
		}
	}

	protected override void Start() {
		slider = GetComponent<Slider>();
		CurrentVal = From;

		if (UpdateManager) {
			UpdateManager.AddToUpdateList(this);
		}
	}

	protected void Update () {
		if (!doUpdate) {
			return;
		}

		if (!slider) {
			return;
		}

		// Dividing by timeScale gives real time, so the fill keeps its speed when the game is
		// slowed; with a timeScale of 0 the unscaled delta is used instead.
		var tick = Time.timeScale > 0 ? Time.deltaTime / Time.timeScale : Time.unscaledDeltaTime;
		updateTimer -=  tick;
		// Each frame adds (To - From) times the share of UpdateTime that has passed. Once the
		// timer runs out, the value is snapped to To to absorb rounding.
		CurrentVal += -(From - To) * (tick / UpdateTime);
		
		if (updateTimer < 0) {
			CurrentVal = To;
			doUpdate = false;
		}
	}
}
