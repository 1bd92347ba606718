/*
 * Serializable pair of animator controllers for the base chest and the reward chest.
 */
using ZenleRix;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class UserChestAnimationSettings
{

    public RuntimeAnimatorController chestOnBaseController;
    public RuntimeAnimatorController chestWithRewardController;
}
