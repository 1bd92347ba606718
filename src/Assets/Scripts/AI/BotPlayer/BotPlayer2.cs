/*
 * Unity component holding bot settings: the routine task interval, a RAM limit, a non-response
 * check interval with its last check time, and pause and restart flags.
 */
using Assets.Scripts.AI.BotPlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using LogLevel = Assets.Scripts.AI.BotPlayer.LogLevel;

namespace Assets.Scripts.AI.BotPlayer
{
    public class BotPlayer2 : MonoBehaviour
    {
        public float basicRoutineTaskInterval = 360;
        public float ramLimitInMB = 700;
        private float taskNotResponCheckInterval = 600;
        private float taskNotResponLastCheckTime;
        public bool pauseRountineTasks;
        private bool isRestarting;
    }
}
