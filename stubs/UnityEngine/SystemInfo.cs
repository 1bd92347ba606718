// Stand-in for UnityEngine.SystemInfo and DeviceType: facts about the machine the stand-in runs on (processor count and
// operating system from .NET; a desktop with no GPU model of note). deviceUniqueIdentifier is a stable id kept in
// <StandIn.DataFolder>/device-id.txt.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Reports fixed desktop facts with no graphics device, plus processor, memory and machine
	/// facts read from .NET; the device id is made once as a random GUID, written to a file and
	/// cached for each data folder.
	/// </summary>
	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3,
	}

	public sealed class SystemInfo
	{
		public const string unsupportedIdentifier = "n/a";

		static string s_DeviceId;
		static string s_DeviceIdFolder;

		public static string deviceUniqueIdentifier
		{
			get
			{
				string folder = StandIn.DataFolder;
				if (s_DeviceId != null && s_DeviceIdFolder == folder) return s_DeviceId;
				string path = Path.Combine(folder, "device-id.txt");
				string id = File.Exists(path) ? File.ReadAllText(path).Trim() : null;
				if (string.IsNullOrEmpty(id))
				{
					id = Guid.NewGuid().ToString("N");
					Directory.CreateDirectory(folder);
					File.WriteAllText(path, id);
				}
				s_DeviceId = id;
				s_DeviceIdFolder = folder;
				return id;
			}
		}

		public static string deviceModel { get { return "StandIn Desktop"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static int processorFrequency { get { return 0; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		public static int graphicsMemorySize { get { return 0; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return "StandIn"; } }
		public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
		public static int graphicsShaderLevel { get { return 50; } }
		public static bool supportsShadows { get { return false; } }
		public static bool supportsImageEffects { get { return false; } }
		public static bool supportsRenderTextures { get { return true; } }
		public static int maxTextureSize { get { return 16384; } }

		/// <summary>
		/// Gives true for every format and ignores the argument, unlike Unity, which reports
		/// whether the device supports that format.
		/// </summary>
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
	}
}
