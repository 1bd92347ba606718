/*
 * Asset holding the list of bundles and their prefabs.
 */
using System.Collections.Generic;
using UnityEngine;

public class BundleSettings : ScriptableObject
{
	public List<BundleInfo> bundles = new List<BundleInfo>();
}
