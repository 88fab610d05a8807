// Stand-in for UnityEngine.Input (Unity engine): keys, mouse buttons, mouse position and touches as
// the host set them (UnityEngine.Hosting.HostInput); at the start of each frame the engine takes
// the host's state, so GetKeyDown/GetKeyUp (and the mouse button ones) are that frame's edges.
// Touch phases follow the fingers from frame to frame: a new finger is Began, then Moved or
// Stationary; a finger the host lifted is reported Ended for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		// What the host holds now, and the per-frame snapshots.
		internal static readonly HashSet<KeyCode> s_HostKeys = new HashSet<KeyCode>();
		internal static readonly bool[] s_HostButtons = new bool[3];
		internal static Vector3 s_HostMouse;
		internal static Touch[] s_HostTouches = new Touch[0];

		static HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_PrevKeys = new HashSet<KeyCode>();
		static bool[] s_Buttons = new bool[3], s_PrevButtons = new bool[3];
		static Vector3 s_Mouse;
		static Touch[] s_Touches = new Touch[0];

		public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Keys.Contains(key) && !s_PrevKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !s_Keys.Contains(key) && s_PrevKeys.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return Valid(button) && s_Buttons[button] && !s_PrevButtons[button]; }

		static bool Valid(int button) { return button >= 0 && button < 3; }

		public static Vector3 mousePosition { get { return s_Mouse; } }

		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }

		/// <summary>Start of a frame: the host's state becomes this frame's; the last one gives the edges.</summary>
		internal static void BeginFrame()
		{
			var swap = s_PrevKeys;
			s_PrevKeys = s_Keys;
			s_Keys = swap;
			s_Keys.Clear();
			s_Keys.UnionWith(s_HostKeys);
			var b = s_PrevButtons;
			s_PrevButtons = s_Buttons;
			s_Buttons = b;
			s_HostButtons.CopyTo(s_Buttons, 0);
			s_Mouse = s_HostMouse;
			s_Touches = FollowTouches(s_Touches, s_HostTouches);
		}

		static Touch[] FollowTouches(Touch[] last, Touch[] host)
		{
			var now = new List<Touch>();
			var seen = new HashSet<int>();
			foreach (var h in host)
			{
				Touch t = h;
				seen.Add(t.fingerId);
				int prev = System.Array.FindIndex(last, p => p.fingerId == h.fingerId && p.phase != TouchPhase.Ended && p.phase != TouchPhase.Canceled);
				if (h.phase != TouchPhase.Ended && h.phase != TouchPhase.Canceled)
					t.phase = prev < 0 ? TouchPhase.Began : t.position != last[prev].position ? TouchPhase.Moved : TouchPhase.Stationary;
				now.Add(t);
			}
			foreach (var p in last)
				if (!seen.Contains(p.fingerId) && p.phase != TouchPhase.Ended && p.phase != TouchPhase.Canceled)
				{
					Touch t = p;
					t.phase = TouchPhase.Ended;
					now.Add(t);
				}
			return now.ToArray();
		}

		internal static void Reset()
		{
			s_HostKeys.Clear(); s_Keys.Clear(); s_PrevKeys.Clear();
			for (int i = 0; i < 3; i++) s_HostButtons[i] = s_Buttons[i] = s_PrevButtons[i] = false;
			s_HostMouse = s_Mouse = Vector3.zero;
			s_HostTouches = new Touch[0];
			s_Touches = new Touch[0];
		}
	}
}
