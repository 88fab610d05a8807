// Stand-in for the input devices of the Unity engine (host side): the host sets the state of keys,
// mouse and touches for the coming frames; UnityEngine.Input reads it frame by frame.
namespace UnityEngine.Hosting
{
	public static class HostInput
	{
		public static void SetKey(KeyCode key, bool down)
		{
			if (down) Input.s_HostKeys.Add(key);
			else Input.s_HostKeys.Remove(key);
		}

		public static void SetMousePosition(Vector3 position) { Input.s_HostMouse = position; }

		public static void SetMouseButton(int button, bool down)
		{
			if (button >= 0 && button < Input.s_HostButtons.Length) Input.s_HostButtons[button] = down;
		}

		/// <summary>The fingers down for the coming frames (none: all lifted). The engine sets the phases
		/// (Began, Moved/Stationary, then Ended once lifted) unless a touch is given as Ended or Canceled.</summary>
		public static void SetTouches(params Touch[] touches) { Input.s_HostTouches = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }
	}
}
