/*
 * Holds an inspector-set scene, prefab name and asset type; it defines no behaviour.
 */
using Core.Enums;
using UnityEngine;
using Assets.Scripts.Utilities.Tutorial2;

namespace UIPro
{
    public class ProListHelper: MonoBehaviour
    {
        public SceneName scene;
        public string prefabName;
        public AssetType assetType;
    }
}
