/*
 * Says whether a bundle is only downloaded (0) or downloaded and then preloaded (1).
 */
using UnityEngine;

public enum BundlePreloadType
{
	OnlyDownload = 0,
	DownloadAndPreload = 1
}
