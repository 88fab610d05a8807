// Stand-in for UnityEngine.Debug (Unity engine): log lines go to the host's sink (Engine.Log).
using UnityEngine.Hosting;

namespace UnityEngine
{
	public static class Debug
	{
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }

		public static void Log(object message) { Engine.Log(Text(message)); }
		public static void LogWarning(object message) { Engine.Log("Warning: " + Text(message)); }
		public static void LogError(object message) { Engine.Log("Error: " + Text(message)); }
	}
}
