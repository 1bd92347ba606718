/*
 * Holds the balance-test playback speed (0.5 to 8 in the inspector) and the list of fights.
 */
using System.Collections.Generic;
using UnityEngine;

public class BalanceTestSettings : ScriptableObject
{
    [Range(0.5f, 8f)]
    public float timeScale = 5f;
    [HideInInspector]
    public List<BalanceFightSettings> fights = new List<BalanceFightSettings>();
}
