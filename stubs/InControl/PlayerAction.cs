// Stand-in for InControl.PlayerAction (InControl plug-in): an action of a PlayerActionSet, bound
// to keys (read from UnityEngine.Input) and to controls of the one device the host drives
// (HostDevice). Its value each frame is the largest of its bindings' values.
using System;
using System.Collections.Generic;

namespace InControl
{
	public class PlayerAction : OneAxisInputControl
	{
		readonly List<Key[]> keyBindings = new List<Key[]>();
		readonly List<InputControlType> controlBindings = new List<InputControlType>();

		readonly PlayerActionSet owner;

		internal PlayerAction(PlayerActionSet owner)
		{
			this.owner = owner;
		}

		// A device control binding; the same control twice counts once.
		public void AddDefaultBinding(InputControlType control)
		{
			if (!controlBindings.Contains(control))
				controlBindings.Add(control);
		}

		// A key binding; several keys make a combination that is held only while all of them are.
		public void AddDefaultBinding(params Key[] keys)
		{
			if (keys == null || keys.Length == 0)
				return;
			keyBindings.Add((Key[])keys.Clone());
		}

		// The bindings' value this frame, 0 while the set is disabled.
		internal float ReadBindings()
		{
			if (!owner.Enabled)
				return 0f;

			float value = 0f;
			foreach (Key[] combo in keyBindings)
			{
				bool held = true;
				foreach (Key key in combo)
					held &= KeyMap.IsHeld(key);
				if (held)
					value = 1f;
			}
			foreach (InputControlType control in controlBindings)
				value = Math.Max(value, HostDevice.GetValue(control));
			return value;
		}
	}
}
