/*
 * Holds bot logging settings, per-player attack records and a Unity component that keeps state for
 * log and data output. BotIOConfig round-trips through JSON with Newtonsoft, logging the error and
 * returning null when parsing throws. BotIO folds the config's log levels into one integer bit
 * mask whenever Config is assigned. It keeps log queues and data buffers whose current indexes
 * wrap modulo 2, so they alternate between slots 0 and 1. A static instance reports readiness
 * through IsInitialized, and two static lock objects are kept, one for log access and one for data
 * access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;

namespace Assets.Scripts.AI.BotPlayer
{
    [Serializable]
    public class BotIOConfig
    {
        public bool printUnityLog = true;
        /// <summary>
        /// By default all four levels are listed, so every one of them contributes its bits to the
        /// mask.
        /// </summary>
        public LogLevel[] logMasks = new LogLevel[] { LogLevel.Error, LogLevel.Warning, LogLevel.Info, LogLevel.Dev };

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static BotIOConfig ToObject(string s)
        {
            BotIOConfig config = null;
            try
            {
                config = JsonConvert.DeserializeObject<BotIOConfig>(s);
            }
            catch (Exception e)
            {
                // The exception message and the rejected JSON are passed as the two arguments, so
                // the log shows what failed to parse.
                Debug.LogError(("[BotIO] Failed to create config from json\n" +
                    "ErrorMessage:{0}\n" +
                    "Json:{1} ").SetArgs(e.Message, s));
                return null;
            }

            return config;
        }
    }

    [Serializable]
    public class BotPlayerAttackInfo
    {
        public float attackResult;
        public bool isRevenge;
        public string dateTime;
    }

    [Serializable]
    public class BotPlayerData
    {
        /// <summary>
        /// Excluded from JSON, so the dirty flag is never written to or read from serialized data.
        /// </summary>
        [JsonIgnore]
        public bool isDirty;
        public Dictionary<string, BotPlayerAttackInfo> attackInfos;
    }

    public class BotIO : MonoBehaviour
    {
        public bool printLogToUnityConsole;

        private Queue<string>[] logQueues;

        private int _currentQueueToLog = 0;

        private int CurrentQueueToLog
        {
            get { return this._currentQueueToLog; }
            // Stores the value modulo 2, so for non-negative input, setting 3 stores 1 and setting
            // 2 stores 0.
            set { this._currentQueueToLog = value % 2; }
        }

        private int _currentDataBuffer;

        private int CurrentDataBuffer
        {
            get { return this._currentDataBuffer; }
            set { this._currentDataBuffer = value % 2; }
        }

        private BotPlayerData[] dataBuffers;
        private BotPlayerData data;

        [SerializeField]
        private bool isInitialized;

        private int logMask;

        private BotIOConfig config;
        public BotIOConfig Config
        {
            get { return this.config; }
            private set
            {
                this.config = value;
                // A null config leaves the mask untouched; otherwise bits are only OR-ed in and
                // never cleared, so bits set by an earlier config stay set.
                if (this.config != null)
                {
                    for (int i = 0; i < this.config.logMasks.Length; ++i)
                    {
                        this.logMask |= (int)this.config.logMasks[i];
                    }

                }
            }
        }

        public float maxLogFileSizeInMB = 1024f;
        public float logWriteFreq = 0.3f;
        public float dataWriteFreq = 20f;

        private Coroutine writeLogInBackgroundCoroutine;

        public string LogFilePath { get; private set; }
        public string DataFilePath { get; private set; }
        public string ConfigFilePath { get; private set; }

        private System.Text.StringBuilder sb = new System.Text.StringBuilder();

        private static BotIO Instance = null;
        
        public static bool IsInitialized
        {
            get
            {
                // False when no instance has been assigned, even if a component exists with its
                // flag set.
                return Instance != null && Instance.isInitialized;
            }
        }

        private static object logLock = new object();
        private static object dataLock = new object();
    }
}
