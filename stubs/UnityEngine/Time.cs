// Stand-in for UnityEngine.Time: simulated time. StandIn.Frame advances it by StandIn.FrameTime a frame (timeScale
// scales deltaTime/time; the unscaled values and realtimeSinceStartup advance by the plain frame time), so runs are fast.
// Within a frame realtimeSinceStartup also moves on with the wall clock, as the real one does, so loops that wait on it end;
// a frame that took longer than its time moves it on by the time it took, so it never runs backwards.
namespace UnityEngine
{
	public class Time
	{
		internal static double s_Time;
		internal static float s_DeltaTime;
		internal static double s_UnscaledTime;
		internal static float s_UnscaledDeltaTime;
		internal static double s_FixedTime;
		internal static double s_FixedUnscaledTime;
		internal static double s_Realtime;
		internal static readonly System.Diagnostics.Stopwatch s_FrameClock = System.Diagnostics.Stopwatch.StartNew();
		internal static float s_TimeScale = 1f;
		internal static int s_FrameCount;
		internal static float s_FixedDeltaTime = 0.02f;
		internal static float s_MaximumDeltaTime = 0.3333333f;
		internal static double s_LevelLoadTime;
		internal static float s_SmoothDeltaTime;
		internal static bool s_InFixedTimeStep;

		internal static void ResetAll()
		{
			s_Time = 0f;
			s_DeltaTime = 0f;
			s_UnscaledTime = 0f;
			s_UnscaledDeltaTime = 0f;
			s_FixedTime = 0f;
			s_FixedUnscaledTime = 0f;
			s_Realtime = 0f;
			s_FrameClock.Restart();
			s_TimeScale = 1f;
			s_FrameCount = 0;
			s_FixedDeltaTime = 0.02f;
			s_MaximumDeltaTime = 0.3333333f;
			s_LevelLoadTime = 0f;
			s_SmoothDeltaTime = 0f;
			s_InFixedTimeStep = false;
		}

		public static float time { get { return (float)(s_InFixedTimeStep ? s_FixedTime : s_Time); } }
		public static float deltaTime { get { return s_InFixedTimeStep ? s_FixedDeltaTime : s_DeltaTime; } }
		public static float unscaledTime { get { return (float)s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float fixedTime { get { return (float)s_FixedTime; } }
		public static float fixedUnscaledTime { get { return (float)s_FixedUnscaledTime; } }
		public static float realtimeSinceStartup { get { return (float)(s_Realtime + s_FrameClock.Elapsed.TotalSeconds); } }
		public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
		public static float smoothDeltaTime { get { return s_SmoothDeltaTime; } }
		public static int frameCount { get { return s_FrameCount; } }
		public static int renderedFrameCount { get { return s_FrameCount; } }
		public static bool inFixedTimeStep { get { return s_InFixedTimeStep; } }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set
			{
				if (value < 0f) throw new UnityException("Time.timeScale is out of range. Needs to be between 0 and 100.");
				s_TimeScale = value;
			}
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = value < 0.0001f ? 0.0001f : value; }
		}

		public static float maximumDeltaTime
		{
			get { return s_MaximumDeltaTime; }
			set { s_MaximumDeltaTime = value; }
		}

		public static int captureFramerate { get; set; }
	}
}
