// Part of the InControl stand-in (no counterpart in the plug-in's API): the one game pad, driven by the
// host (`stick X Y`, `button NAME`, `unbutton NAME`). Bindings to an InputControlType read it.
using System;
using System.Collections.Generic;

namespace InControl
{
	public static class HostDevice
	{
		static float stickX, stickY;
		static readonly HashSet<InputControlType> pressed = new HashSet<InputControlType>();

		// The left stick, each axis from -1 to 1; it also drives LeftStickUp/Down/Left/Right.
		public static void SetStick(float x, float y)
		{
			stickX = Math.Clamp(x, -1f, 1f);
			stickY = Math.Clamp(y, -1f, 1f);
		}

		// Holds or releases one control (a button, a d-pad direction, ...).
		public static void SetControl(InputControlType control, bool isPressed)
		{
			if (isPressed)
				pressed.Add(control);
			else
				pressed.Remove(control);
		}

		// Stick centred, nothing held.
		public static void Reset()
		{
			stickX = stickY = 0f;
			pressed.Clear();
		}

		// A control's value now: 1 while held, the left stick's directions their analog part.
		public static float GetValue(InputControlType control)
		{
			float value = pressed.Contains(control) ? 1f : 0f;
			switch (control)
			{
				case InputControlType.LeftStickUp: value = Math.Max(value, stickY); break;
				case InputControlType.LeftStickDown: value = Math.Max(value, -stickY); break;
				case InputControlType.LeftStickRight: value = Math.Max(value, stickX); break;
				case InputControlType.LeftStickLeft: value = Math.Max(value, -stickX); break;
			}
			return value;
		}
	}
}
