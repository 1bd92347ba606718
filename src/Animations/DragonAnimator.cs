/*
 * Animates a player's pet dragon in build mode. Once a second it feeds the animator a random
 * number and need flags read from the local user's dragon timers. Animation events call the other
 * methods to play the eat sound, spawn sleep particles at most every 6 seconds, block waking for
 * 180 seconds, and spawn a ball or a training decoy. TryDestroyDecoy removes the decoy that
 * SpawnDecoy last created.
 */
using Core;
using Core.Enums;
using UnityEngine;
using System.Collections;
using ZenleRix;

namespace Animations
{
    public class DragonAnimator : EntityAnimator
    {
        /// <summary>
        /// Asset name of the decoy skin, used both for the build-mode preload and for SpawnDecoy.
        /// </summary>
        public string decoySkinName = "Decoy";
        public float decoyDistance = 2f;

        public AudioEvent eatSound;
        public float dragonSleepDuration;

        public Transform dragonBall;

        public Transform spawnDecoyEffect;

        private DragonView dragon;
        private static float sleepVFXInterval = 6f;

        private float lastRandomUpdateTime;
        private float lastShowVfxSleepTime;
        private float wakeUpTime;

        /// <summary>
        /// Only the most recent decoy is tracked; TryDestroyDecoy acts on this reference.
        /// </summary>
        private MiscUnitView lastTrainingDecoy;

        private void Start()
        {
            dragon = gameObject.GetComponentInParent<DragonView>();

            // Outside build mode the isBuildMode flag is not set and the decoy skin is not
            // preloaded here.
            if ((GameplayManager.instance != null) && (GameplayManager.instance.GameSetup != null) && GameplayManager.instance.GameSetup.isBuildMode)
            {
                SetBool("isBuildMode", true);
                AssetPool.Preload<GameObject>(new AssetKey[] { new AssetKey(decoySkinName, AssetType.SkinPrefab) },
                () =>
                {
                    //Callback when bundle is downloaded
                } , BundlePreloadType.DownloadAndPreload, BundleDownloadPriority.High);
            }
        }

        private void Update()
        {
            // Throttles the block to once per second: with the last update at t=10.2, the next
            // runs once Time.time passes 11.2.
            if (User.LocalUser != null && lastRandomUpdateTime + 1f < Time.time)
            {
                lastRandomUpdateTime = Time.time;

                // Integer Range excludes its max, so the value runs from 0 to 100.
                SetInt("random", UnityEngine.Random.Range(0, 101));

                UserDragon userDragon = User.LocalUser.GetCurrentDragon();

                SetBool("isHungry", userDragon.TimeLeftForFeed <= 0);
                SetBool("wantPlay", userDragon.TimeLeftForHappiness <= 0);
                SetBool("wantTrain", userDragon.TimeLeftForTraining <= 0);
                // wakeUpTime is 0 until OnGoToSleep sets it, so waking is allowed from the start.
                SetBool("canWakeUp", wakeUpTime < Time.time);
            }
        }

        private void OnStartEat()
        {
            if ((GameplayManager.instance != null) && (GameplayManager.instance.GameSetup != null) && GameplayManager.instance.GameSetup.isBuildMode)
            {
                //Only play sound for build dragon and on another scene than loading.
                if (LoadingScreen.instance == null || !LoadingScreen.instance.IsVisible)
                {
                    AudioPool.instance.PlayEvent(eatSound, this.transform.position, float.PositiveInfinity, false);
                }
            }
        }

        private void OnStartSleep()
        {
            //Only play VFX once sleep animation when looping
            if (lastShowVfxSleepTime + sleepVFXInterval > Time.time)
            {
                return;
            }
            //Play VFX once sleep animation when looping
            if ((GameplayManager.instance != null) && (GameplayManager.instance.GameSetup != null) && GameplayManager.instance.GameSetup.isBuildMode)
            {
                if (dragon.VfxSettings.zzzVFX)
                {
                    lastShowVfxSleepTime = Time.time;

                    Transform fx = FXPoolController.CreateFxEffect<Transform>(dragon.VfxSettings.zzzVFX, FXPoolController.Transform, dragon.RendSettings.feedYaw.position + new Vector3(0, 1, 0.5f), Quaternion.identity);

                    ParticleSystem ps = fx.GetComponentInChildren<ParticleSystem>();
                    if (ps != null)
                    {
                        // Lifetime fills most of the sleep: with a sleep of 10 s and a particle
                        // duration of 2 s, the lifetime is (10-2)*0.9 = 7.2 s.
                        ps.startLifetime = (dragonSleepDuration - ps.duration) * 0.9f;
                    }

                    Autodestroy auto = fx.GetComponent<Autodestroy>();
                    if (auto != null)
                    {
                        auto.lifeTime = dragonSleepDuration;
                    }
                }
            }
        }

        public void OnGoToSleep()
        {
            //blocked from wake up for 3 minutes.
            wakeUpTime = Time.time + 180f;
        }

        public void SpawnBall()
        {
            FXPoolController.CreateFxEffect<Transform>(dragonBall, dragon.Skin.Trans, dragon.Skin.Trans.position, dragon.Skin.Trans.rotation);
        }

        public void SpawnDecoy()
        {
            // Places the decoy decoyDistance units in front of the dragon's rotation root.
            Vector3 decoyPos = dragon.Skin.Trans.position + (dragon.RotationRoot.forward * decoyDistance);

            if (spawnDecoyEffect)
            {
                FXPoolController.CreateFxEffect<Transform>(spawnDecoyEffect, dragon.Skin.Trans, decoyPos, Quaternion.identity);
            }

            string skinName = decoySkinName;

            // Yaw is the dragon's yaw minus 180 so the decoy faces the dragon: a dragon at 30
            // degrees gives -150.
            lastTrainingDecoy = AssetPool.LoadPrefabInstance<MiscUnitView>(skinName, decoyPos, Quaternion.Euler(0, (dragon.RotationRoot.rotation.eulerAngles.y - 180), 0), false);
            GuardianInteractionEntityView gEntView = lastTrainingDecoy as GuardianInteractionEntityView;
            if (gEntView)
            {
                // With its collider off, the decoy cannot be hit or picked.
                gEntView.colliderRef.enabled = false;
            }
        }

        public void TryDestroyDecoy()
        {
            if (lastTrainingDecoy != null)
            {
                StartCoroutine(DestroyTrainingDecoyCoroutine());
            }
        }

        private IEnumerator DestroyTrainingDecoyCoroutine()
        {
            GenericAnimator anim = lastTrainingDecoy.GetComponentInChildren<GenericAnimator>();
            anim.SetTrigger("HandleHit");

            // Gives the HandleHit animation 2.2 seconds to play before the object is destroyed.
            yield return new WaitForSeconds(2.2f);

            // The decoy may already be destroyed during the wait, so the reference is checked
            // again.
            if (lastTrainingDecoy != null)
            {
                Destroy(lastTrainingDecoy.gameObject);
            }
        }
    }
}
