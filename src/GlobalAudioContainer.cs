using System;
using System.Collections.Generic;
using UnityEngine;
using ZenleRix;

/// <summary>
/// The game-wide sounds (music, buttons, chests, cards, results, the merchant's voice) and the
/// calls that play them through the AudioPool at the listener. One background track and one
/// merchant line play at a time; the card experience sound loops until stopped.
/// </summary>
public class GlobalAudioContainer : PersistentSingleton<GlobalAudioContainer>
{
	[Serializable]
	public class MerchantAudio
	{
		public MerchantAudioType type;
		public AudioEvent audioEvent;
	}

	[Header("Music")]
	public AudioEvent menuAudio;
	public AudioEvent battleAudio;

	[Header("GUI")]
	public AudioEvent buttonClick;
	public AudioEvent buttonClickDisabled;
	public AudioEvent hideWindow;

	[Header("Chests and cards")]
	public AudioEvent chestOpen;
	public AudioEvent chestJump;
	public AudioEvent chestShake;
	public AudioEvent slingCard;
	public AudioEvent cardExpGain;
	public AudioEvent cardEvolve;
	public AudioEvent evolveSuccess;
	public AudioEvent diamondGain;
	public AudioEvent starGain;

	[Header("Battle end")]
	public AudioEvent win;
	public AudioEvent lose;
	public AudioEvent fireworksExplosion;

	[Header("Merchant")]
	public List<MerchantAudio> merchantAudio = new List<MerchantAudio>();

	private AudioEmitterManaged backgroundEmitter;
	private AudioEvent backgroundEvent;
	private AudioEmitterManaged merchantEmitter;
	private AudioEvent merchantEvent;
	private AudioEmitterManaged cardExpGainEmitter;

	/// <summary>
	/// Where the game hears: the audio listener, else the main camera, else this object.
	/// </summary>
	private Transform ListenerTransform
	{
		get
		{
			if (PersistentSingleton<AudioListenerManager>.instance != null)
			{
				return PersistentSingleton<AudioListenerManager>.instance.Trans;
			}
			Camera mainCamera = Camera.main;
			return mainCamera != null ? mainCamera.transform : transform;
		}
	}

	/// <summary>
	/// Replaces the background track; the music follows the listener.
	/// </summary>
	public void PlayBackground(AudioEvent music)
	{
		StopPlayingBackground();
		backgroundEvent = music;
		backgroundEmitter = PlayFollowingListener(music);
	}

	public void StopPlayingBackground()
	{
		backgroundEmitter = StopEmitter(backgroundEmitter, backgroundEvent);
	}

	public void PlayMerchantAudio(MerchantAudioType type)
	{
		StopMerchantAudio();
		foreach (var entry in merchantAudio)
		{
			if (entry.type == type)
			{
				merchantEvent = entry.audioEvent;
				merchantEmitter = PlayAtListener(entry.audioEvent);
				return;
			}
		}
	}

	public void StopMerchantAudio()
	{
		merchantEmitter = StopEmitter(merchantEmitter, merchantEvent);
	}

	public void PlayCardExpGain()
	{
		StopCardExpGain();
		cardExpGainEmitter = PlayFollowingListener(cardExpGain);
	}

	public void StopCardExpGain()
	{
		cardExpGainEmitter = StopEmitter(cardExpGainEmitter, cardExpGain);
	}

	public void PlayHideWindow()
	{
		PlayAtListener(hideWindow);
	}

	public void PlayChestJump()
	{
		PlayAtListener(chestJump);
	}

	public void PlayChestShake()
	{
		PlayAtListener(chestShake);
	}

	public void PlaySlingCard()
	{
		PlayAtListener(slingCard);
	}

	public void PlayCardEvolve()
	{
		PlayAtListener(cardEvolve);
	}

	public void PlayEvolveSuccess()
	{
		PlayAtListener(evolveSuccess);
	}

	public void PlayDiamondGain()
	{
		PlayAtListener(diamondGain);
	}

	public void PlayStarGain()
	{
		PlayAtListener(starGain);
	}

	public void PlayWin()
	{
		PlayAtListener(win);
	}

	public void PlayLose()
	{
		PlayAtListener(lose);
	}

	public void PlayFireworksExplosion()
	{
		PlayAtListener(fireworksExplosion);
	}

	private AudioEmitterManaged PlayAtListener(AudioEvent audioEvent)
	{
		if (audioEvent == null || Singleton<AudioPool>.instance == null)
		{
			return null;
		}
		return Singleton<AudioPool>.instance.PlayEvent(audioEvent, ListenerTransform.position, float.PositiveInfinity, true);
	}

	private AudioEmitterManaged PlayFollowingListener(AudioEvent audioEvent)
	{
		if (audioEvent == null || Singleton<AudioPool>.instance == null)
		{
			return null;
		}
		return Singleton<AudioPool>.instance.PlayEvent(audioEvent, ListenerTransform, float.PositiveInfinity, true);
	}

	/// <summary>
	/// Stops the emitter only while it still plays that event: a pooled emitter that finished may
	/// already play something else.
	/// </summary>
	private static AudioEmitterManaged StopEmitter(AudioEmitterManaged emitter, AudioEvent audioEvent)
	{
		if (emitter != null && audioEvent != null && !emitter.IsEnqueued)
		{
			emitter.StopPlaying(audioEvent);
		}
		return null;
	}
}
