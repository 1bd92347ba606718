/*
 * An empty ScriptableObject subclass that declares no fields or methods of its own.
 */
using UnityEngine;

public class IKeyChainPluginPath : ScriptableObject
{

}
