/*
 * Stores a prefab reference and a component script name as serialized settings, and has no methods
 * of its own.
 */
using UnityEngine;

public class PrefabInChildrenReplacer : MonoBehaviour {
    public GameObject newPrefab;
    public string componentScriptName;
}
