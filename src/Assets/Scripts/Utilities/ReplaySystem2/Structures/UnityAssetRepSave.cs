/*
 * ScriptableObject holding one ReplayData, so a replay can exist as a Unity asset.
 */
using UnityEngine;
namespace Assets.Scripts.Utilities.ReplaySystem2.Structures
{
    [System.Serializable]
    public class UnityAssetRepSave : ScriptableObject
    {
        public ReplayData replayData;

        public UnityAssetRepSave() { }
    }
}
