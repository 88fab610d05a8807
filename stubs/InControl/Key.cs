// Stand-in for InControl.Key (InControl plug-in): keyboard keys a binding names, read through the
// engine stand-in's UnityEngine.Input by their KeyCode.
using UnityEngine;

namespace InControl
{
	public enum Key
	{
		Space, Return, Escape, UpArrow, DownArrow, LeftArrow, RightArrow
	}

	static class KeyMap
	{
		public static KeyCode ToKeyCode(Key key)
		{
			switch (key)
			{
				case Key.Space: return KeyCode.Space;
				case Key.Return: return KeyCode.Return;
				case Key.Escape: return KeyCode.Escape;
				case Key.UpArrow: return KeyCode.UpArrow;
				case Key.DownArrow: return KeyCode.DownArrow;
				case Key.LeftArrow: return KeyCode.LeftArrow;
				case Key.RightArrow: return KeyCode.RightArrow;
				default: return KeyCode.None;
			}
		}

		public static bool IsHeld(Key key)
		{
			return Input.GetKey(ToKeyCode(key));
		}
	}
}
