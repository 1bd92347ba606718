/*
 * Wraps one PlayerAttackSettings in a ScriptableObject so attack settings can be kept as an asset.
 */
using System;
using Core.Enums;
using Core.InitData;
using ZenleRix;
using UnityEngine;
using Object = System.Object;

namespace Core.Settings
{
    public class PlayerAttackSettingsContainer : ScriptableObject
    {
        public PlayerAttackSettings attackSettings = new PlayerAttackSettings();
    }
}
