// Stand-in for the SimpleDiskUtils plugin for Unity (DiskUtils) as AssetPreloadManager calls it: the free space, in
// megabytes, of the disk that holds the game's data (Application.persistentDataPath), read from the host's file
// system.
using System.IO;
using UnityEngine;

namespace SimpleDiskUtils
{
	public static class DiskUtils
	{
		/// <summary>Free megabytes on the data disk. The location ("INTERNAL" or "EXTERNAL") is the same disk here.</summary>
		public static int CheckAvailableSpace(string location)
		{
			char separator = Path.DirectorySeparatorChar;
			string path = Path.GetFullPath(Application.persistentDataPath).TrimEnd(separator) + separator;
			// The disk is the mounted drive whose root is the longest prefix of the path.
			DriveInfo disk = null;
			int diskRootLength = -1;
			foreach (var drive in DriveInfo.GetDrives())
			{
				string root = drive.RootDirectory.FullName.TrimEnd(separator) + separator;
				if (drive.IsReady && path.StartsWith(root) && root.Length > diskRootLength)
				{
					disk = drive;
					diskRootLength = root.Length;
				}
			}
			if (disk == null)
			{
				disk = new DriveInfo(Path.GetPathRoot(path));
			}
			long megabytes = disk.AvailableFreeSpace / (1024L * 1024L);
			return megabytes > int.MaxValue ? int.MaxValue : (int)megabytes;
		}
	}
}
