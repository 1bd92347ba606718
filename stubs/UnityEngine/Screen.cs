// Stand-in for UnityEngine.Screen, Resolution, ScreenOrientation and SleepTimeout: a 1920x1080 landscape display at 96
// dpi. SetResolution changes the reported size; the list of resolutions is the common desktop modes up to 1920x1080.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} x {1} @ {2}Hz", width, height, refreshRate);
		}
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		Landscape = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
	}

	public enum FullScreenMode
	{
		ExclusiveFullScreen = 0,
		FullScreenWindow = 1,
		MaximizedWindow = 2,
		Windowed = 3,
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public sealed class Screen
	{
		static int s_Width = 1920;
		static int s_Height = 1080;
		static bool s_FullScreen = true;

		static readonly int[,] s_Modes = { { 1024, 768 }, { 1280, 720 }, { 1280, 1024 }, { 1366, 768 }, { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 } };

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		/// <summary>
		/// Fixed at 96 here; Unity reports the device's own value.
		/// </summary>
		public static float dpi { get { return 96f; } }
		public static bool fullScreen { get { return s_FullScreen; } set { s_FullScreen = value; } }
		public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static Rect safeArea { get { return new Rect(0f, 0f, s_Width, s_Height); } }

		public static Resolution currentResolution
		{
			get
			{
				Resolution r = new Resolution();
				r.width = s_Width;
				r.height = s_Height;
				r.refreshRate = 60;
				return r;
			}
		}

		public static Resolution[] resolutions
		{
			get
			{
				Resolution[] list = new Resolution[s_Modes.GetLength(0)];
				for (int i = 0; i < list.Length; i++)
				{
					list[i].width = s_Modes[i, 0];
					list[i].height = s_Modes[i, 1];
					list[i].refreshRate = 60;
				}
				return list;
			}
		}

		/// <summary>
		/// The refresh rate is ignored here, and currentResolution always reports 60 Hz, whereas
		/// Unity passes the requested rate on to the display.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			s_Width = width;
			s_Height = height;
			s_FullScreen = fullscreen;
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { SetResolution(width, height, fullscreen); }

		internal static void ResetAll()
		{
			s_Width = 1920;
			s_Height = 1080;
			s_FullScreen = true;
		}
	}
}
