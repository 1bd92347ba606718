/*
 * Serializable record for one first-time-user event type, giving its chest reward, icon, and
 * enabled and skippable flags.
 */
using System;
using Core.Enums;
using Newtonsoft.Json;
using InGameModels;
using UnityEngine;
using ISerializationCallbackReceiver = UnityEngine.ISerializationCallbackReceiver;

namespace Core.InitData
{
    [Serializable]
    public class FTUEInitData
    {
	    public FTUEEventType eventType;
	    public string chestReward;
	    public bool isEnabled;
	    public string iconName;
	    public bool isSkipable;
    }
}
