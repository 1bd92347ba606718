using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Core;

namespace ZenleRix {
	public class AudioEmitterManaged : MonoBehaviour
	{
		//Fields and properties ---------------------------------------

		public event Action<AudioEmitterManaged> onPlayingStop;

		//proper locally managed audioemitter, plays one at a time
		public AudioEmitter AudioEmitter {get{return audioEmitter;}}
		AudioEmitter audioEmitter;

		//determines if the emissions are targeted, and are "instant stop" or should keep playing when the target dies  (default: instastop, doendt play)
		public bool PlayAfterLoseTarget{get{ return playAfterLoseTarget;} set{playAfterLoseTarget = value;}}
		bool playAfterLoseTarget = false;

		static int poolCounter =0;

		Transform target;
		bool hadTarget = false;
		Transform trans;

		//true while emitter is waiting in the finished emissions pool to be picked up
		bool isEnqueued = false;

		//reference to last executed audioEvent - for debugging mainly
		public AudioEvent AudioEvent
		{
			get
			{
				if(AudioEmitter == null)
					return null;
				else
					return AudioEmitter.LastPlayedAudioEvent;
			}
		}


		public bool IsEnqueued
		{
			get{return isEnqueued;}
			set
			{
				isEnqueued = value;
				
				//don't enable disabled when dequeueing
				if(!value && !gameObject.activeSelf) gameObject.SetActive(true);
			}
		}


		//We should use AudioEmitterManaged.CreateNew() instead of "new AudioEmitterManaged()"

		public static AudioEmitterManaged CreateNew()
		{
			GameObject go = new GameObject("AudioEmitterManaged"+poolCounter++);
			return go.AddComponent<AudioEmitterManaged>();
		}

		//"Factory" - You should use this one to get a ready to use audioemitter
		//AudioEmissionCategory controls pure priority/availability of audio emitters
		//This method can return null if there's too many emissions happening with requested priority already

		public static AudioEmitterManaged TryGetFromPool(AudioEmissionCategory category, bool isLocalEmission, Vector3 predictedPosition)
		{
			return AudioPool.instance.DequeueAudioEmitterFromPool(category,isLocalEmission,predictedPosition);
		}

		//You can also change the target while it's playing
		/// if playAfterLoseTarget false it after the target is lost, it will reenqueue itself to the pool. otherwise it keeps playing until it's emission is done :)
		/// don't use "target" on short unlooping emissions as you really only need to set the position on those and be done with it with best performance ;D.
		/// Long running ambient noises can adjust the target positions whenever but make sure you reset playAfterLoseTarget on every new target so old emissions don't do what they shouldn't (emit from are that doesn't make sense)
		public void SetTarget(Transform target,bool playAfterLoseTarget = false)
		{
			this.target = target;
			this.playAfterLoseTarget = playAfterLoseTarget;
			hadTarget = true;
		}

		public void SetPosition(Vector3 pos)
		{
			trans.position = pos;
			hadTarget = false;
		}

		public void Play(AudioEvent ae)
		{
			if(IsEnqueued)
			{
				Debug.LogWarning("First you should dequeue emitter from pool "+this.name,this);
			}

			if(ae !=null && ae.debugLogUse)
			{
				Debug.Log("Use AudioEvent: "+ae.name);
			}

			// Stopped emitters sit inactive in the pool, so the object is switched back on before
			// playing.
			if(!this.gameObject.activeSelf)
			{
				this.gameObject.SetActive(true);
			}

			audioEmitter.Play(ae);
		}

		public void StopPlaying(AudioEvent ae)
		{
			if(IsPlaying(ae))
			{
				StopPlaying();
			}
		}

		public void StopPlaying()
		{
			if(gameObject.activeSelf)
				gameObject.SetActive(false);
		}

		public void TimedStop(float time)
		{
			StartCoroutine(TimedStopCoroutine(time));
		}
		
		/// <summary>
		/// A null event asks whether anything at all is playing.
		/// </summary>
		public bool IsPlaying(AudioEvent ae = null)
		{
			return audioEmitter.GetIsPlaying(ae);
		}

		//Monos
		void Awake()
		{
			// trans is cached before anything can call SetPosition or Update on this emitter.
			trans = transform;
			audioEmitter = gameObject.AddComponent<AudioEmitter>();
			audioEmitter.m_PlayMode = AudioEmitter.PlayMode.Interrupt;
			// The pool must have set its trans before any emitter is created, or this parent is
			// null.
			trans.parent = Singleton<AudioPool>.instance.trans;
		}

		void Update()
		{
			// With no live target, an emitter that had one stops at once unless
			// playAfterLoseTarget is set. A position-only emitter keeps playing until its emission
			// ends.
			if(target == null || !target.gameObject.activeSelf)
			{
				if(((hadTarget && !playAfterLoseTarget) || !AudioEmitter.GetIsPlaying()))
				{
					StopPlaying();
				}
			}
			else
			{
				// While the target lives, the emitter follows it each frame and stops itself when
				// the emission ends.
				if(!AudioEmitter.GetIsPlaying())
					StopPlaying();
				else
					trans.position = target.position;
			}
		}

		IEnumerator TimedStopCoroutine(float time)
		{
			yield return new WaitForSeconds(time);
			StopPlaying();
		}

		/// <summary>
		/// Disabling is the single return path: StopPlaying, TimedStop and Update all deactivate,
		/// and this puts the emitter back in the pool. The target is cleared first so a reused
		/// emitter does not keep following the old transform.
		/// </summary>
		void OnDisable()
		{
			hadTarget = false;
			target = null;
			audioEmitter.Stop();

			AudioPool.instance.EnqueueAudioEmitterToPool(this);

			if(onPlayingStop != null)
			{
				// Listeners are fired once and then dropped, so they never carry over to the
				// emitter's next use.
				onPlayingStop(this);
				onPlayingStop = null;
			}
		}

		void OnDrawGizmos()
		{
			if(Singleton<AudioPool>.instance == null || !Singleton<AudioPool>.instance.debugPooledEmitters)return;

			Gizmos.color = IsPlaying()?Color.green:Color.red;
			Gizmos.DrawWireSphere (trans.position, 3);
		}
	}

}
