/*
 * Download priority for bundles: Low is zero and High follows as one.
 */
using UnityEngine;

public enum BundleDownloadPriority
{
	Low = 0,
	High
}
