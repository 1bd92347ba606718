//AudioPool singleton
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZenleRix;

namespace ZenleRix
{
	public class AudioPool: Singleton<AudioPool>
	{
		/// <summary>
		/// Priorities from CalcEmissionPoolPriority run from 0 to 3. The threshold (priority+1)/4
		/// therefore spans 0.25 to 1.0.
		/// </summary>
		const int maxPoolPriority = 4;

		public bool debugPooledEmitters = false;

        public int debugUpdate = 0;
		[HideInInspector]
		public Transform trans;

		//Sound handling - each category is just conceptual, one god pool
		public int sizeOfPool = 20;
		public List<AudioCategory> audioCategories = new List<AudioCategory>();
		Dictionary<AudioCategoryType, AudioCategory> audioCategoryType2Category = new Dictionary<AudioCategoryType, AudioCategory>();
	
		//pooling
		Queue<AudioEmitterManaged> audioEmitterPool;
		List<AudioEmitterManaged> audioEmitterList;
		public List<AudioEmitterManaged> AudioEmitterList{get{return audioEmitterList;}}
		public Queue<AudioEmitterManaged> AudioEmitterPool{get{return audioEmitterPool;}}

		/// <summary>
		/// easiest way to play a random audioevent, at a point.
		/// </summary>
		/// <param name="audioEvent">Audio event.</param>
		/// <param name="position">Position.</param>
		/// <param name="time">Time.</param>
		public AudioEmitterManaged PlayEvent(AudioEvent audioEvent, Vector3 position,float time = float.PositiveInfinity, bool isLocalSound = false)
		{
			// A null return means the pool refused this priority, and nothing plays.
			AudioEmitterManaged aeManaged = AudioEmitterManaged.TryGetFromPool(AudioEmissionCategory. SFX, isLocalSound, position);
			if(aeManaged == null)
				return null;

			// SetPosition clears hadTarget, so Update will not stop this emitter for lacking a
			// target.
			aeManaged.SetPosition(position);
			aeManaged.Play(audioEvent);

			//timed auto shutoff for long emissions
			if(time!=float.PositiveInfinity)
				aeManaged.TimedStop(time);

			return aeManaged;
		}

		/// <summary>
		/// Plays the event following a passed transform.
		/// </summary>
		/// <param name="audioEvent">Audio event.</param>
		/// <param name="target">Target.</param>
		/// <param name="time">Time.</param>
		public AudioEmitterManaged PlayEvent(AudioEvent audioEvent, Transform target,float time = float.PositiveInfinity, bool isLocalSound = false)
		{
			// target must not be null here, because its position is read before the emitter is
			// acquired.
			AudioEmitterManaged aeManaged = AudioEmitterManaged.TryGetFromPool(AudioEmissionCategory.SFX,isLocalSound,target.position);
			if(aeManaged == null)
				return null;

			aeManaged.SetTarget(target);
			aeManaged.Play(audioEvent);

			//timed auto shutoff for long emissions
			if(time!=float.PositiveInfinity)
				aeManaged.TimedStop(time);

			return aeManaged;
		}

		public int CalcEmissionPoolPriority(AudioEmissionCategory category, bool isLocalEmission, Vector3 predictedPosition)
		{
			// A local emission adds 2 and SFX adds 1. Local SFX gives 3, local non-SFX 2,
			// non-local SFX 1, everything else 0.
			int priority = 0;
			if(isLocalEmission)
				priority +=2;
			if(category == AudioEmissionCategory.SFX)
				priority++;

			return priority;
		}

		/// <summary>
		/// Method for AudioEmitterManaged to be able to Dequeue one - you could allocate as many as you want really
		/// </summary>
		public AudioEmitterManaged DequeueAudioEmitterFromPool(AudioEmissionCategory category, bool isLocalEmission, Vector3 predictedPosition)
		{
			int priority = CalcEmissionPoolPriority(category,isLocalEmission,predictedPosition);

			// The queue holds only idle emitters, so this value is the idle share and 1 minus it
			// is the busy share. With a pool of 20 and 5 idle, the busy share is 0.75.
			float percentageOccupied = (float)audioEmitterPool.Count/sizeOfPool;
			float priorityToggle = (float)(priority+1)/maxPoolPriority;

			// A request is refused when the busy share exceeds its threshold. At 0.75 busy,
			// priority 3 (threshold 1.0) and priority 2 (0.75) still get an emitter, while
			// priority 0 (0.25) is refused. Priority 3 is refused only when the queue is empty.
			if((1-percentageOccupied)>priorityToggle || audioEmitterPool.Count==0)
			{
				return null;
			}else{
				AudioEmitterManaged ae = audioEmitterPool.Dequeue();
				// Clearing the flag also reactivates the object through the IsEnqueued setter.
				ae.IsEnqueued = false;
				return ae;
			}
		}

		/// <summary>
		/// Sets the category volume.
		/// set it to 0.0 to 1.0 - it's a fraction, default is 1
		/// </summary>
		public void SetCategoryVolume(AudioCategoryType type, float volume)
		{
			if(audioCategoryType2Category.ContainsKey(type))
				audioCategoryType2Category[type].SetVolumeScalar(volume);
		}

		/// <summary>
		/// Gets the category volume.
		/// zero for non existant category
		/// </summary>
		public float GetCategoryVolume(AudioCategoryType type)
		{
			if(audioCategoryType2Category.ContainsKey(type))
				return audioCategoryType2Category[type].GetVolumeScalar();
			else
				return 0;
		}

		//This is an external way to pass back audioemitter - it will work only if you don't already continue to use or Enqueue it
		public void EnqueueAudioEmitterToPool(AudioEmitterManaged ae)
		{
			// OnDisable always calls this method, so the guard keeps an emitter from being queued
			// twice.
			if(ae.IsEnqueued)return;

			audioEmitterPool.Enqueue(ae);
			ae.IsEnqueued = true;
			// The queue should never exceed sizeOfPool, because every emitter comes from the loop
			// in Awake.
			if(audioEmitterPool.Count>sizeOfPool)
				Debug.LogError("Too many objects in pool");
		}

		//GUI
		public void OnDrawGizmos()
		{
			if(!debugPooledEmitters || audioEmitterPool == null)return;

			debugUpdate++;

			Gizmos.color = Color.gray;

			foreach (var item in audioEmitterPool)
			{
				Gizmos.DrawWireSphere (item.transform.position, 2);
			}
		}

		public void MuteMusic(bool value)
		{
			PersistentSingleton<GameSettings>.instance.IsMusicMuted = value;
			foreach ( var emmitter in audioEmitterList)
			{
				if(emmitter.AudioEmitter.audioCategoryType == AudioCategoryType.Music)
				{
					emmitter.AudioEmitter.Mute(value);
				}
			}
		}

		public void MuteSfx(bool value)
		{

			PersistentSingleton<GameSettings>.instance.IsSfxMuted = value;
			foreach ( var emmitter in audioEmitterList)
			{
				// GUI sounds follow the SFX mute setting together with FX.
				if(emmitter.AudioEmitter.audioCategoryType == AudioCategoryType.FX || emmitter.AudioEmitter.audioCategoryType == AudioCategoryType.GUI)
				{
					emmitter.AudioEmitter.Mute(value);
				}
			}
		}

        /// <summary>
        /// Each category's volume is its own setting multiplied by master volume. For example, 0.5
        /// music times 0.8 master gives 0.4. GUI uses the SFX volume.
        /// </summary>
        public void UpdateSounds()
        {
			//update pool categories only, since emitters read from singleton live during play.
			Singleton<AudioPool>.instance.SetCategoryVolume(AudioCategoryType.Music, PersistentSingleton<GameSettings>.instance.MusicVolume * PersistentSingleton<GameSettings>.instance.MasterVolume);
			Singleton<AudioPool>.instance.SetCategoryVolume(AudioCategoryType.FX, PersistentSingleton<GameSettings>.instance.SfxVolume * PersistentSingleton<GameSettings>.instance.MasterVolume);
			Singleton<AudioPool>.instance.SetCategoryVolume(AudioCategoryType.GUI, PersistentSingleton<GameSettings>.instance.SfxVolume * PersistentSingleton<GameSettings>.instance.MasterVolume);
		}

		//Monos
		protected override void Awake()
		{
			base.Awake();

			// A duplicate instance skips setup, so only the surviving singleton builds emitters.
			if(this != Singleton<AudioPool>.instance)
				return;

			// This must be set before the loop below, because each new emitter parents itself to
			// it in its Awake.
			trans = transform;

			audioEmitterPool = new Queue<AudioEmitterManaged>();
			audioEmitterList = new List<AudioEmitterManaged>();
			for (int i = 0; i < sizeOfPool; i++)
			{
				AudioEmitterManaged newEmitter = AudioEmitterManaged.CreateNew();
				audioEmitterList.Add(newEmitter);
				// New emitters go straight into the queue as idle. Active emitters in the pool are
				// allowed because Play and the IsEnqueued setter only ever turn the object on.
				EnqueueAudioEmitterToPool(newEmitter);
			}

			//fill the helper dictionary
			foreach (var item in audioCategories)
			{
				// If two categories share a type, the later one in the list wins. Types with no
				// entry are ignored by SetCategoryVolume and read as 0 by GetCategoryVolume.
				audioCategoryType2Category[item.categoryType] = item;
			}
		}
	}
	
}
