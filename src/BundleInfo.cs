/*
 * Serializable entry naming a bundle, its prefabs, and whether to build it.
 */
using System;
using UnityEngine;

[Serializable]
public class BundleInfo
{
	public string name;
	public System.Collections.Generic.List<GameObject> prefabs = new System.Collections.Generic.List<GameObject>();
	public bool build = true;
}
