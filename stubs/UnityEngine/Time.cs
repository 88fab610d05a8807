// Stand-in for UnityEngine.Time (Unity engine): a fixed frame step of 1/60 s. deltaTime is the step
// scaled by timeScale; time and timeSinceLevelLoad run on scaled time, realtimeSinceStartup and
// unscaledDeltaTime on the unscaled step.
namespace UnityEngine
{
	public static class Time
	{
		/// <summary>The length of one frame in seconds.</summary>
		public const float FrameStep = 1f / 60f;

		internal static double s_Time, s_Unscaled, s_Real, s_SinceLevel;
		static float s_TimeScale = 1f;

		public static float deltaTime { get; private set; } = FrameStep;
		public static float unscaledDeltaTime { get; private set; } = FrameStep;
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float time { get { return (float)s_Time; } }
		public static float realtimeSinceStartup { get { return (float)s_Real; } }
		public static float timeSinceLevelLoad { get { return (float)s_SinceLevel; } }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		/// <summary>Start of a frame: one step of real time, scaled for game time.</summary>
		internal static void Advance()
		{
			unscaledDeltaTime = FrameStep;
			deltaTime = FrameStep * s_TimeScale;
			s_Unscaled += FrameStep;
			s_Real += FrameStep;
			s_Time += deltaTime;
			s_SinceLevel += deltaTime;
		}

		internal static void LevelLoaded() { s_SinceLevel = 0; }

		internal static void Reset()
		{
			s_Time = s_Unscaled = s_Real = s_SinceLevel = 0;
			s_TimeScale = 1f;
			deltaTime = unscaledDeltaTime = FrameStep;
		}
	}
}
