using Assets.Scripts.AI.BotPlayer;
using Assets.Scripts.GameCode.Ftue.MobileFTUE.MissionNavigator.MissionData;
using ClubPenguin;
using ClubPenguin.Analytics;
using ClubPenguin.AsciiSpriteInternal.Test;
using ClubPenguin.Commands;
using ClubPenguin.Commands.Firebase;
using ClubPenguin.Core;
using ClubPenguin.CustomMail;
using ClubPenguin.Hosn.Battle;
using ClubPenguin.Hosn.Battle.Inventory;
using ClubPenguin.Hosn.UI;
using ClubPenguin.MultipleChannels;
using ClubPenguin.Net.Domain.Achievement;
using ClubPenguin.Net.Domain.Tracking;
using ClubPenguin.Net.NBE;
using ClubPenguin.NUX;
using ClubPenguin.NUX.MissionData;
using ClubPenguin.NUX.MissionNavigator;
using ClubPenguin.Scripting;
using ClubPenguin.Services.Data.FirebaseConfig;
using ClubPenguin.SignUp;
using ClubPenguin.Tasks;
using ClubPenguin.Tutorials;
using ClubPenguin.Tutorials.FTUE;
using ClubPenguin.Tutorials.FTUE.Tracking;
using ClubPenguin.Tutorials.FTUE.Triggers;
using ClubPenguin.Core.StateMachine;
using ClubPenguin.Data;
using ClubPenguin.UI;
using LitJson;
using PlayShifu.Terra;
using System;
using UnityEngine;
using ZL.Common;
using static ClubPenguin.Data.PlayerData;
using static ClubPenguin.Game;
using ZL.AnalyticsContract;
using FPlayerPrefs = Assets.Scripts.GameCode.FPlayerPrefs;

namespace Assets.Scripts.AI.BotPlayer
{
    [Serializable]
    public class BotSkipTutorial : IBotOnStartSecureTask
    {

    }
}
