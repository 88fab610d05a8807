// Stand-in for UnityEngine.Screen, SleepTimeout, Cursor and Handheld (Unity engine): a fixed
// 1920x1080 display with a list of modes (SetResolution changes the reported size; nothing is
// drawn), the pointer's visibility flag, and the movie player (a device call: the movie is logged).
using UnityEngine.Hosting;

namespace UnityEngine
{
	public static class Screen
	{
		static readonly int[,] s_Modes = { { 1280, 720 }, { 1366, 768 }, { 1600, 900 }, { 1920, 1080 } };

		public static int width { get; private set; } = 1920;
		public static int height { get; private set; } = 1080;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static Resolution currentResolution { get { return Mode(width, height); } }

		public static Resolution[] resolutions
		{
			get
			{
				var list = new Resolution[s_Modes.GetLength(0)];
				for (int i = 0; i < list.Length; i++) list[i] = Mode(s_Modes[i, 0], s_Modes[i, 1]);
				return list;
			}
		}

		static Resolution Mode(int w, int h) { return new Resolution { width = w, height = h }; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			Engine.Log("Screen set to " + width + "x" + height + (fullscreen ? " fullscreen" : " windowed"));
		}

		internal static void Reset()
		{
			width = 1920;
			height = 1080;
			sleepTimeout = SleepTimeout.SystemSetting;
		}
	}

	/// <summary>Stand-in for UnityEngine.SleepTimeout: values for Screen.sleepTimeout.</summary>
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// <summary>Stand-in for UnityEngine.Cursor: the system pointer's visibility (nothing is drawn).</summary>
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	/// <summary>Stand-in for UnityEngine.Handheld: a device call, not rebuilt; the movie is logged.</summary>
	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			Engine.Log("Movie: " + path);
			return true;
		}
	}
}
