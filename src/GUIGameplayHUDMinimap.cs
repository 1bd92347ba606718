/*
 * Feeds the HUD minimap with the game's overall progress and the tracked hero's marker position
 * along a bar. Start captures the bar width and the map's x range. Update keeps trying to pick a
 * hero until one exists: the local player's in Attack mode (left to right), or the enemy's in
 * Defend mode (right to left).
 */
using Core;
using Core.Enums;
using Core.InGameModels;
using UnityEngine;
using UnityEngine.UI;

public class GUIGameplayHUDMinimap : GUIViewModel
{
	public RectTransform progressBar;

	private Vector3 heroPosition;

	private float progress;

	private Slider.Direction sliderDirection;

	private float progressBarLength;

	private float startX;
	private float mapLength;

	private Entity heroEntity;

	public Vector3 HeroPosition
	{
		get
		{
			return heroPosition;
		}
		set
		{
			heroPosition = value;
			NotifyProperty("HeroPosition", HeroPosition);
		}
	}

	public float Progress
	{
		get
		{
			return progress;
		}
		set
		{
			progress = value;
			NotifyProperty("Progress", Progress);
		}
	}

	public Slider.Direction SliderDirection
	{
		get
		{
			return sliderDirection;
		}
		set
		{
			sliderDirection = value;
			NotifyProperty("SliderDirection", SliderDirection);
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	private void Start()
	{
		progressBarLength = System.Math.Abs(progressBar.rect.width);
		startX = GameProgressChecker.instance.StartMapX;
		mapLength = GameProgressChecker.instance.EndMapX - startX;
	}

	void Update()
	{
		if (heroEntity == null)
		{
			if (GameplayManager.instance.GameSetup.gameMode == GameMode.Attack)
			{
				heroEntity = ((PlayerAttacker)Player.LocalPlayer)?.Hero;
				SliderDirection = Slider.Direction.LeftToRight;
			}
			else if(GameplayManager.instance.GameSetup.gameMode == GameMode.Defend)
			{
				heroEntity = ((PlayerAttacker)Player.EnemyPlayer)?.Hero;
				SliderDirection = Slider.Direction.RightToLeft;
			}
		}

		Progress = GameProgressChecker.instance.Progress;
		if (heroEntity == null)
		{
			return;
		}
		// Marker x is the hero's clamped fraction of the map times the bar width; for example,
		// startX 0, end 200, hero x 50 and a 400-wide bar give 100.
		HeroPosition = new Vector3(Mathf.Clamp01((heroEntity.Position.x - startX) / mapLength) * progressBarLength, 0f, 0f);
	}

	private void OnEntityCreate(Entity e)
	{
	}
}
