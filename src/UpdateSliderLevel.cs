/*
 * Animates a Slider toward To like UpdateSlider, but treats overflow past Max as a level up. On
 * overflow the value wraps to Min, the level text advances, the timer is extended by UpdateTime
 * and onNewLevel is raised. Update advances the value only while the inherited doUpdate flag is
 * true.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Actualiza la progresion de un slider, ademas detecta "Level ups" y avanza de Level
/// </summary>
public class UpdateSliderLevel : UpdateBase {
    public Action<int> onNewLevel;
    public float From;
	public float To;	
	public float Min;
	public float Max;
	public bool  ShowText;
	public Text  ExpText;
    public Text  LevelText;
	public string Separator = " / ";

	private Slider slider;
	private float updateTimer;

    /// <summary>
    /// Current value
    /// </summary>
	private float CurrentVal {
		get {
			return _currentVal;
		}
		set {
			_currentVal = value;
			// Only the Min side is clamped. A value above Max wraps to Min without carrying the
			// excess, so with Min 0, Max 100 and a value of 130, the slider shows 0 and the level
			// rises by one.
			_currentVal = _currentVal < Min ? Min : _currentVal;
            if (_currentVal > Max) {
                _currentVal = Min;
                CurrentLevel++;
            }
			slider.value = _currentVal / Max;
			if (ShowText) {
				CurrentValText = TextFormat.Number(_currentVal);
			}
		}
	}
	private float _currentVal;

    /// <summary>
    /// Current text value
    /// </summary>
	private string CurrentValText {
		get {
			return _currentValText;
		}
		set {
			_currentValText = value;
			// The total shown after the separator is To, not Max.
			_currentValText += Separator + TextFormat.Number(To);
			ExpText.text = _currentValText;
		}
	}
	private string _currentValText;

    /// <summary>
    /// Current level value
    /// </summary>
    private int CurrentLevel {
        get {
            return _currentLevel;
        }
        set {
            _currentLevel = value;
            LevelText.text = _currentLevel.ToString();
			// Each level up adds another UpdateTime seconds, so the fill keeps moving toward To
			// after wrapping.
			updateTimer += UpdateTime;
            if (onNewLevel != null) {
                onNewLevel(_currentLevel);
            }
        }
    }
    private int _currentLevel;

    protected override void Start() {
		slider = GetComponent<Slider>();
		CurrentVal = From;

        if (UpdateManager) {
            UpdateManager.AddToUpdateList(this);
        }

        onNewLevel += OnNewLevel;
	}

	protected void Update () {
		if (!doUpdate) {
			return;
		}

		if (!slider) {
			return;
		}
        
		// Dividing by timeScale turns the scaled frame delta into real time.
		var tick = Time.deltaTime / Time.timeScale;
		updateTimer -=  tick;
        CurrentVal += -(From - To) * (tick / UpdateTime);

        if (updateTimer < 0) {
			CurrentVal = To;
            doUpdate = false;
		}
	}

    private void OnNewLevel(int newLevel) {
    }
}
